/*
 * Pairs an object with the factory data needed to recreate it. Writing stores the factory's own
 * data and then the object, and creating reads them back in the same order.
 */
using CmnGeneral;

namespace CmnGeneral
{
    public static class ArchiveableFactoryExt
    {
        public static TBase CreateObject<TBase>(this IArchiveableFactory<TBase> factory, Archive ar)
            where TBase : IArchiveable
        {
            if (ar.IsStoring)
                throw DebugHelp.NEW_EXCEPTION("Cannot create objects from a storing archive!");

            IArchiveableFactory<TBase> anotherFactory = factory.CreateEmptyFactory();
            // A fresh factory from CreateEmptyFactory loads the stored factory data. Its
            // CreateEmptyObject then supplies the instance that reads the rest.
            anotherFactory.Serialize(ar);

            TBase obj = anotherFactory.CreateEmptyObject();
            obj.Serialize(ar);
            return obj;
        }

        public static void WriteObject<TBase>(this IArchiveableFactory<TBase> factory, TBase archiveable, Archive ar)
            where TBase : IArchiveable
        {
            if (ar.IsLoading)
                throw DebugHelp.NEW_EXCEPTION("Cannot write objects to a loading archive!");

            factory.Serialize(ar);
            archiveable.Serialize(ar);
        }
    }
}
