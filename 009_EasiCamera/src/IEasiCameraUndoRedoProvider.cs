/*
 * Undo and redo provider that can redirect to a branch stack; CurrentUndoRedo exposes the active
 * provider and IsBranchProvider tells whether that is a branch.
 */
using Sytazo.Documents;

namespace EasiCamera
{
    public interface IEasiCameraUndoRedoProvider : IUndoRedoProvider
    {
        IUndoRedoProvider CurrentUndoRedo { get; }

        bool IsBranchProvider { get; }

        /// <summary>
        /// 开始创建分支栈
        /// </summary>
        /// <param name="branchIndex"></param>
        void BeginBranch(int branchIndex);

        /// <summary>
        /// 结束创建分支栈
        /// </summary>
        void EndBranch();

        void BeginTempBranch(int branchIndex);
        void EndTempBranch();

        void ClearMainProvider();

        /// <summary>
        /// Insert records an operation against an explicit slide index.
        /// </summary>
        void Insert(IOperation operation, int targetSlideIndex);

    }
}
