/*
 * Integer min/max pair used for price and condition ranges, equal when both bounds match.
 */
using System;

namespace SolraRix.Controller
{
    public struct Item_Value : ICloneable
    {

        public int valor_min;

        public int valor_max;

        /// <summary>
        /// Internal, so code outside this assembly starts from the 0, 0 default and sets the public
        /// fields.
        /// </summary>
        internal Item_Value(int min, int max)
        {
            this.valor_max = max;
            this.valor_min = min;
        }
        #region Metodos Extras
        public object Clone()
        {
            return new Item_Value(this.valor_min, this.valor_max);
        }


        public override bool Equals(object obj)
        {
            // The cast means a null or non-Item_Value argument throws instead of returning false.
            return (this.valor_min == ((Item_Value)obj).valor_min)
                && (this.valor_max == ((Item_Value)obj).valor_max);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(Item_Value x, Item_Value y)
        {            
            return x.Equals(y);
        }

        public static bool operator !=(Item_Value x, Item_Value y)
        {
            return !x.Equals(y);
        }
        #endregion
    }
}
