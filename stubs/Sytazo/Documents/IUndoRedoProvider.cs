// Stand-in for the maker's Sytazo.Documents undo/redo contracts (the ink board's history).
namespace Sytazo.Documents
{
    public interface IUndoRedoProvider
    {
    }

    public interface IOperation
    {
    }
}
