/*
 * Serializes a list of IArchiveable items as a count followed by each item. Loading clears the
 * list, sets Capacity to the stored count, then creates each item with new T() and deserializes it
 * in order.
 */
using System.Collections.Generic;

namespace CmnGeneral
{
    public class ArchiveableList<T> : List<T>, IArchiveable where T : class, IArchiveable, new()
    {
        public virtual void Serialize(Archive ar)
        {
            if (ar.IsStoring)
            {
                ar.Write(Count);
                ForEach(item => item.Serialize(ar));
            }
            else
            {
                Clear();
                int cnt;
                ar.Read(out cnt);
                Capacity = cnt;
                for (int i = 0; i < cnt; ++i)
                {
                    T item = new T();
                    item.Serialize(ar);
                    Add(item);
                }
            }
        }
    }
}
