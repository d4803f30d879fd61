// Stand-in for the maker's ink-board engine (Sytazo.Paint.Operations): the board's undo/redo history and the operations EasiCamera records.
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Documents;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Operations
{
    /// <summary>
    /// A history of operations; inserting after an undo drops the operations that were undone.
    /// </summary>
    public class UndoRedoProvider : IUndoRedoProvider
    {
        private readonly List<IOperation> _operations = new List<IOperation>();
        private List<IOperation> _transaction;

        public bool CanUndo => CurrentState > 0;

        public bool CanRedo => CurrentState < _operations.Count;

        public int CurrentState { get; private set; }

        public event EventHandler<OperationEventArgs> UndoExecuting;
        public event EventHandler<OperationEventArgs> UndoExecuted;
        public event EventHandler<OperationEventArgs> RedoExecuting;
        public event EventHandler<OperationEventArgs> RedoExecuted;
        public event EventHandler UndoRedoEnableChanged;

        public void Insert(IOperation operation)
        {
            if (_transaction != null)
            {
                _transaction.Add(operation);
                return;
            }
            _operations.RemoveRange(CurrentState, _operations.Count - CurrentState);
            _operations.Add(operation);
            CurrentState++;
            UndoRedoEnableChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Undo(int levels = 1)
        {
            for (; levels > 0 && CanUndo; levels--)
            {
                var operation = _operations[CurrentState - 1];
                UndoExecuting?.Invoke(this, new OperationEventArgs(operation));
                operation.Undo();
                CurrentState--;
                UndoExecuted?.Invoke(this, new OperationEventArgs(operation));
            }
            UndoRedoEnableChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Redo(int levels = 1)
        {
            for (; levels > 0 && CanRedo; levels--)
            {
                var operation = _operations[CurrentState];
                RedoExecuting?.Invoke(this, new OperationEventArgs(operation));
                operation.Redo();
                CurrentState++;
                RedoExecuted?.Invoke(this, new OperationEventArgs(operation));
            }
            UndoRedoEnableChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ClearAll()
        {
            _operations.Clear();
            CurrentState = 0;
            UndoRedoEnableChanged?.Invoke(this, EventArgs.Empty);
        }

        public IUndoRedoTransaction BeginTransaction()
        {
            _transaction = new List<IOperation>();
            return new Transaction(this);
        }

        private class Transaction : IUndoRedoTransaction, IOperation
        {
            private readonly UndoRedoProvider _provider;
            private readonly List<IOperation> _operations;

            public Transaction(UndoRedoProvider provider)
            {
                _provider = provider;
                _operations = provider._transaction;
            }

            public void Undo() => Enumerable.Reverse(_operations).ToList().ForEach(o => o.Undo());

            public void Redo() => _operations.ForEach(o => o.Redo());

            public void Dispose()
            {
                _provider._transaction = null;
                if (_operations.Count > 0)
                {
                    _provider.Insert(this);
                }
            }
        }
    }

    /// <summary>
    /// The history of one board.
    /// </summary>
    public class BoardUndoRedoProvider : UndoRedoProvider
    {
        public BoardUndoRedoProvider(Board board)
        {
            Board = board;
        }

        public Board Board { get; }
    }

    /// <summary>
    /// Elements taken off a slide; undo puts them back.
    /// </summary>
    public class RemoveElementsOperation : IOperation
    {
        private readonly Slide _slide;
        private readonly List<Element> _elements;

        public RemoveElementsOperation(Slide slide, IEnumerable<Element> elements)
        {
            _slide = slide;
            _elements = elements.ToList();
        }

        public void Undo() => _elements.ForEach(_slide.Elements.Add);

        public void Redo() => _elements.ForEach(e => _slide.Elements.Remove(e));
    }
}
