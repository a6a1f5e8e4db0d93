/*
 * Contract for types that serialize themselves through a passed Archive.
 */
namespace CmnGeneral
{
    public interface IArchiveable
    {
        void Serialize(Archive ar);
    }
}
