/*
 * Archiveable factory contract producing empty TBase objects and empty factories.
 */
namespace CmnGeneral
{
    public interface IArchiveableFactory<TBase> : IArchiveable where TBase : IArchiveable
    {
        TBase CreateEmptyObject();
        IArchiveableFactory<TBase> CreateEmptyFactory();
    }
}
