// Stand-in for the maker's Sytazo.Documents undo/redo contracts (the ink board's history).
using System;

namespace Sytazo.Documents
{
    /// <summary>
    /// A history of operations: Insert records one that was just done, Undo and Redo walk back and
    /// forth, and CurrentState counts the operations done.
    /// </summary>
    public interface IUndoRedoProvider
    {
        bool CanUndo { get; }

        bool CanRedo { get; }

        int CurrentState { get; }

        event EventHandler<OperationEventArgs> UndoExecuting;

        event EventHandler<OperationEventArgs> UndoExecuted;

        event EventHandler<OperationEventArgs> RedoExecuting;

        event EventHandler<OperationEventArgs> RedoExecuted;

        event EventHandler UndoRedoEnableChanged;

        void Insert(IOperation operation);

        void Undo(int levels = 1);

        void Redo(int levels = 1);

        void ClearAll();

        IUndoRedoTransaction BeginTransaction();
    }

    public interface IOperation
    {
        void Undo();

        void Redo();
    }

    /// <summary>
    /// Operations inserted until Dispose are recorded as one.
    /// </summary>
    public interface IUndoRedoTransaction : IDisposable
    {
    }

    public class OperationEventArgs : EventArgs
    {
        public OperationEventArgs(IOperation operation)
        {
            Operation = operation;
        }

        public IOperation Operation { get; }
    }
}
