/*
 * Enumerates a fixed array of collectibles. CollectionBase.GetEnumerator passes it a copy of its
 * list, so changes made to the collection during iteration are not seen here. The cursor starts at
 * -1, before the first element, and stops at the array length.
 */
using LorroRen.Interfaces.Collections;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CysaVia
{
    public class CollectibleEnumerator: IEnumerator<ICollectible>
    {
        private ICollectible[] styleArr;
        private int Cursor;

        public ICollectible Current
        { get { return CurrentStyle; } }

        object IEnumerator.Current
        { get { return CurrentStyle; } }

        private ICollectible CurrentStyle
        {
            get
            {
                // Reading Current before the first MoveNext (cursor -1) or after MoveNext has
                // returned false (cursor equals Length) throws.
                if (Cursor < 0 || Cursor == styleArr.Length)
                {
                    throw new InvalidOperationException();
                }
                return styleArr[Cursor];
            }
        }

        public CollectibleEnumerator(ICollectible[] styleArr)
        {
            this.styleArr = styleArr;
            Cursor = -1;
        }

        /// <summary>
        /// The cursor never passes Length, so calls after the end keep returning false. With an
        /// empty array the first call moves -1 to 0, which equals Length, and returns false.
        /// </summary>
        public bool MoveNext()
        {
            if (Cursor < styleArr.Length)
            {
                Cursor++;
            }
            return (!(Cursor == styleArr.Length));
        }

        public void Reset()
        {
            Cursor = -1;
        }
        private bool disposedValue;

        /// <summary>
        /// Holds no resources and only records that disposal happened.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
