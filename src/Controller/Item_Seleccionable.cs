/*
 * Selectable list entry with an id, display name, selected flag, house count and optional tag,
 * used by the search controllers to show and mark locations and services.
 */
using System;

namespace SolraRix.Controller
{
    public struct Item_Seleccionable : IComparable
    {
        public String nombre;
        public bool selected;
        public long id;
        public long count;
        public bool count_visible;
        public object tag;

        /// <summary>
        /// Base constructor sets count 0, count visible and no tag; the longer constructors chain
        /// to it.
        /// </summary>
        internal Item_Seleccionable(long id, String nombre, bool selected)
        {
            this.id = id;
            this.nombre = nombre;
            this.selected = selected;
            this.count = 0;
            this.count_visible = true;
            this.tag = null;
        }

        internal Item_Seleccionable(long id, String nombre, bool selected, long count, bool count_visible)
            : this(id, nombre, selected)
        {
            this.count = count;
            this.count_visible = count_visible;
        }

        internal Item_Seleccionable(long id, String nombre, bool selected, long count, bool count_visible, object tag)
            : this(id, nombre, selected, count, count_visible)
        {
            this.tag = tag;
        }

        public int CompareTo(object obj)
        {
            // Null or another type sorts first, returning -1.
            if (obj == null || obj.GetType() != this.GetType())
            {
                return -1;
            }

            Item_Seleccionable o = (Item_Seleccionable)obj;

            // A matching id other than -1 makes two items equal even when their names differ; id
            // -1 falls through to the name comparison.
            if (id != -1 && id == o.id)
            {
                return 0;
            }

            // Two empty names never compare equal, so such an item with id -1 is not even equal to
            // itself.
            if (nombre == String.Empty && o.nombre == String.Empty)
            {
                return -1;
            }

            // A null nombre that reaches this call throws.
            return nombre.CompareTo(o.nombre);
        }
        #region Metodos Extras
        public override bool Equals(object o)
        {
            return 0 == this.CompareTo(o);
        }

        public override int GetHashCode()
        {
            //solo el nombre, que no cambia al marcar el item ni al contar
            return nombre == null ? 0 : nombre.GetHashCode();
        }

        public static bool operator ==(Item_Seleccionable x, Item_Seleccionable y)
        {
            return 0 == x.CompareTo(y);
        }

        public static bool operator !=(Item_Seleccionable x, Item_Seleccionable y)
        {
            return 0 != x.CompareTo(y);
        }

        public override string ToString()
        {
            // For example, "Centro" with count 12 shows "Centro (12)", and only "Centro" when
            // count_visible is false.
            return count_visible ? nombre + " (" + count.ToString() + ")" : nombre;
        }
        #endregion
    }
}
