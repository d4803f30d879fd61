/*
 * Routes undo and redo either to the board's own provider or to a branch provider chosen by index.
 * BeginBranch and BeginTempBranch swap a branch provider into the board and remember the one they
 * replaced. EndBranch and EndTempBranch put it back, so each Begin must be paired with its own
 * End. Undo, redo, insert and state queries go to CurrentUndoRedo, which falls back to the board's
 * provider when no branch is set.
 */
using System;
using System.Collections.Generic;
using Sytazo.Documents;
using Sytazo.Paint.Operations;

namespace EasiCamera.Business
{
    /// <summary>
    /// 撤销重做
    /// </summary>
    public class EasiCameraUndoRedoProvider : IEasiCameraUndoRedoProvider
    {
        /// <summary>
        /// Branch providers keyed by index. Each is created on first use and kept, so returning to
        /// an index resumes its history.
        /// </summary>
        private readonly Dictionary<int, UndoRedoProvider> _slideUndoRedoProviders = new Dictionary<int, UndoRedoProvider>();
        private IUndoRedoProvider _currentRedoProvider;
        private bool _isBranchProvider;
        private IUndoRedoProvider _mainProvider;
        private IUndoRedoProvider _tempProvider;

        public IUndoRedoProvider CurrentUndoRedo
        {
            // Falls back to the board's provider whenever no branch provider is set, including
            // after either End call.
            get { return _currentRedoProvider ?? EC.BoardApi.UndoRedo; }
            private set { _currentRedoProvider = value; }
        }

        public event EventHandler<OperationEventArgs> RedoExecuted;
        public event EventHandler<OperationEventArgs> RedoExecuting;
        public event EventHandler<OperationEventArgs> UndoExecuted;
        public event EventHandler<OperationEventArgs> UndoExecuting;
        public event EventHandler UndoRedoEnableChanged;

        /// <summary>
        /// The board's provider at this moment is saved as _mainProvider, so a second BeginBranch
        /// before EndBranch would record the branch provider as main.
        /// </summary>
        public void BeginBranch(int branchIndex)
        {
            if (!_slideUndoRedoProviders.ContainsKey(branchIndex))
                _slideUndoRedoProviders[branchIndex] = new BoardUndoRedoProvider(EC.BoardApi.Board);
            _isBranchProvider = true;
            CurrentUndoRedo = _slideUndoRedoProviders[branchIndex];
            _mainProvider = EC.BoardApi.UndoRedo;
            EC.BoardApi.UndoRedo = _slideUndoRedoProviders[branchIndex];
        }

        public void EndBranch()
        {
            _isBranchProvider = false;
            _currentRedoProvider = null;
            EC.BoardApi.UndoRedo = _mainProvider;
        }

        /// <summary>
        /// Like BeginBranch, but leaves IsBranchProvider and _mainProvider alone and keeps the
        /// replaced provider separately in _tempProvider.
        /// </summary>
        public void BeginTempBranch(int branchIndex)
        {
            if (!_slideUndoRedoProviders.ContainsKey(branchIndex))
                _slideUndoRedoProviders[branchIndex] = new BoardUndoRedoProvider(EC.BoardApi.Board);
            CurrentUndoRedo = _slideUndoRedoProviders[branchIndex];
            _tempProvider = EC.BoardApi.UndoRedo;
            EC.BoardApi.UndoRedo = _slideUndoRedoProviders[branchIndex];
        }

        public void EndTempBranch()
        {
            _currentRedoProvider = null;
            EC.BoardApi.UndoRedo = _tempProvider;
        }

        public IUndoRedoTransaction BeginTransaction()
        {
            return CurrentUndoRedo.BeginTransaction();
        }

        public void ClearAll()
        {
            CurrentUndoRedo.ClearAll();
        }

        public void Insert(IOperation operation)
        {
            CurrentUndoRedo?.Insert(operation);
        }

        /// <summary>
        /// Outside branch mode, or for index 0, the operation goes to the saved main provider, or
        /// to the board's when none was saved. In branch mode any other index needs an existing
        /// branch provider, otherwise KeyNotFoundException.
        /// </summary>
        public void Insert(IOperation operation, int targetSlideIndex)
        {
            if (operation == null)
                throw new ArgumentNullException("operation");
            if (!IsBranchProvider || targetSlideIndex == 0)
            {
                (_mainProvider ?? EC.BoardApi.UndoRedo).Insert(operation);
                return;
            }

            if (!_slideUndoRedoProviders.ContainsKey(targetSlideIndex))
                throw new KeyNotFoundException("Can not found the undoRedo provider of the slide.");

            _slideUndoRedoProviders[targetSlideIndex].Insert(operation);
        }

        public void Redo(int levels = 1)
        {
            CurrentUndoRedo.Redo(levels);
        }

        public void Undo(int levels = 1)
        {
            CurrentUndoRedo.Undo(levels);
        }

        public bool IsBranchProvider => _isBranchProvider;
        public bool CanRedo => CurrentUndoRedo.CanRedo;
        public bool CanUndo => CurrentUndoRedo.CanUndo;
        public int CurrentState => CurrentUndoRedo.CurrentState;

        /// <summary>
        /// During a branch this clears the saved main history, not the active branch. Otherwise it
        /// clears the board's provider.
        /// </summary>
        public void ClearMainProvider()
        {
            if (IsBranchProvider)
                _mainProvider?.ClearAll();
            else EC.BoardApi.UndoRedo?.ClearAll();
        }
    }
}
