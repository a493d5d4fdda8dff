using System.Linq;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    /// <summary>
    /// Clase que provee los servicios de ordenamiento
    /// </summary>
    public class OrderByManager: Manager
    {
        /// <summary>
        /// Función interna para obtener el último ordenamiento seleccionado por el usuario en venta
        /// normal
        /// </summary>
        /// <returns></returns>
        internal string GetVentaOrderClause()
        {
            // The clause starts with a space and the words ORDER BY, so it can be appended
            // straight after a query's WHERE part. It names casa and venta, so that query must
            // expose tables under those names.
            return this.venta_sb;
        }

        /// <summary>
        /// Función interna para obtener el último ordenamiento seleccionado por el usuario en renta
        /// normal
        /// </summary>
        /// <returns></returns>
        internal string GetRentaOrderClause()
        {
            // Same form as the venta clause, but the price orderings name renta instead of venta.
            return this.renta_sb;
        }

        /// <summary>
        /// Función interna para obtener el último ordenamiento seleccionado por el usuario en permuta
        /// normal
        /// </summary>
        /// <returns></returns>
        internal string GetPermutaOrderClause()
        {
            // The permuta clause names only casa and its subqueries.
            return this.permuta_sb;
        }

        /// <summary>
        /// Constructor nada más
        /// </summary>
        internal OrderByManager():base() 
        {
            // Running the three setters here fills each clause, so the getters never return the
            // empty initial string. Each LastSelected property starts as Default.
            this.Order_By_for_Venta(Order_By.Default);
            this.Order_By_for_Renta(Order_By.Default);
            this.Order_By_for_Permuta(Order_By.Default);
        }

        #region Para VENTAS
        /// <summary>
        /// Each field holds the finished clause text. Every setter rebuilds its string from scratch
        /// rather than appending to the previous one.
        /// </summary>
        string venta_sb = string.Empty;
        string renta_sb = string.Empty;
        string permuta_sb = string.Empty;

        /// <summary>
        /// Método para setear el ordenamiento a utilizar en venta
        /// </summary>
        public void Order_By_for_Venta(Order_By category)
        {
            // The category is stored as passed, so LastSelected_venta reports Default even though
            // the clause is built as Reciente_mas.
            pVenta = category;
            venta_sb = " ORDER BY ";
            // Default is mapped to Reciente_mas, highest ids first. The default branch gives the
            // same order for any value not listed.
            switch (category == Order_By.Default ? Order_By.Reciente_mas : category)
            {
                case Order_By.FotosVisitasVirtuales:
                    // Listings with more virtual visits come first. The photo count only breaks
                    // ties between equal visit counts.
                    venta_sb += "(SELECT COUNT(*) FROM OasisVisitasVirtuales WHERE OasisVisitasVirtuales.id_casa=casa.id) DESC, (SELECT COUNT(*) FROM foto WHERE foto.id_casa=casa.id) DESC";
                    break;

                case Order_By.Geografia:
                    // Orders by province id descending, then by municipality name ascending within
                    // each province.
                    venta_sb += "casa.id_provincia DESC, (SELECT nombre FROM municipio WHERE municipio.id=casa.id_municipio)";
                    break;

                case Order_By.Reciente_mas:
                    // A higher casa.id is treated as more recent.
                    venta_sb += "casa.id DESC";
                    break;

                case Order_By.Reciente_menos:
                    venta_sb += "casa.id ASC";
                    break;

                case Order_By.Supeficie_mayor:
                    venta_sb += "casa.superficie DESC";
                    break;

                case Order_By.Supeficie_menor:
                    venta_sb += "casa.superficie ASC";
                    break;

                case Order_By.Precio_mayor:
                    venta_sb += "venta.precio DESC";
                    break;

                case Order_By.Precio_menor:
                    venta_sb += "venta.precio ASC";
                    break;
                
                default:
                    venta_sb += "casa.id DESC";
                    break;
            }
        }
        #endregion

        #region Para rentas
        /// <summary>
        /// Método para setear el ordenamiento a utilizar en renta
        /// </summary>
        public void Order_By_for_Renta(Order_By category)
        {
            // The category is stored unmapped, as in the venta setter, so Default stays Default in
            // LastSelected_renta.
            pRenta = category;
            renta_sb = " ORDER BY ";
            switch (category == Order_By.Default ? Order_By.Reciente_mas : category)
            {
                case Order_By.FotosVisitasVirtuales:
                    renta_sb += "(SELECT COUNT(*) FROM OasisVisitasVirtuales WHERE OasisVisitasVirtuales.id_casa=casa.id) DESC, (SELECT COUNT(*) FROM foto WHERE foto.id_casa=casa.id) DESC";
                    break;

                case Order_By.Geografia:
                    renta_sb += "casa.id_provincia DESC, (SELECT nombre FROM municipio WHERE municipio.id=casa.id_municipio)";
                    break;

                case Order_By.Reciente_mas:
                    renta_sb += "casa.id DESC";
                    break;

                case Order_By.Reciente_menos:
                    renta_sb += "casa.id ASC";
                    break;

                case Order_By.Supeficie_mayor:
                    renta_sb += "casa.superficie DESC";
                    break;

                case Order_By.Supeficie_menor:
                    renta_sb += "casa.superficie ASC";
                    break;

                case Order_By.Precio_mayor:
                    renta_sb += "renta.precio DESC";
                    break;

                case Order_By.Precio_menor:
                    renta_sb += "renta.precio ASC";
                    break;

               default:
                    renta_sb += "casa.id DESC";
                   break;
            }
        }
        #endregion

        #region Para permutas
        /// <summary>
        /// Método para setear el ordenamiento a utilizar en Permuta
        /// </summary>
        public void Order_By_for_Permuta(Order_By category)
        {
            pPermuta = category;
            permuta_sb = " ORDER BY ";
            // Permuta has no price cases, so Precio_mayor and Precio_menor fall to the default
            // branch and order newest first.
            switch (category == Order_By.Default ? Order_By.Reciente_mas : category)
            {
                case Order_By.FotosVisitasVirtuales:
                    permuta_sb += "(SELECT COUNT(*) FROM OasisVisitasVirtuales WHERE OasisVisitasVirtuales.id_casa=casa.id) DESC, (SELECT COUNT(*) FROM foto WHERE foto.id_casa=casa.id) DESC";
                    break;

                case Order_By.Geografia:
                    permuta_sb += "casa.id_provincia DESC, (SELECT nombre FROM municipio WHERE municipio.id=casa.id_municipio)";
                    break;

                case Order_By.Reciente_mas:
                    permuta_sb += "casa.id DESC";
                    break;

                case Order_By.Reciente_menos:
                    permuta_sb += "casa.id ASC";
                    break;

                case Order_By.Supeficie_mayor:
                    permuta_sb += "casa.superficie DESC";
                    break;

                case Order_By.Supeficie_menor:
                    permuta_sb += "casa.superficie ASC";
                    break;

                default:
                    permuta_sb += "casa.id DESC";
                    break;
            }
        }
        #endregion

        #region Tag
        /// <summary>
        /// Tags are only stored and returned. Nothing in this class reads them or ties them to the
        /// clause.
        /// </summary>
        object pTag_venta;
        /// <summary>
        /// Propiedad para obtener el último objeto asociado al ordenamiento de venta actual
        /// </summary>
        public object Tag_venta
        {
            get { return pTag_venta; }
            set { pTag_venta = value; }
        }

        object pTag_renta;
        /// <summary>
        /// Propiedad para obtener el último objeto asociado al ordenamiento de renta actual
        /// </summary>
        public object Tag_renta
        {
            get { return pTag_renta; }
            set { pTag_renta = value; }
        }

        object pTag_permuta;
        /// <summary>
        /// Propiedad para obtener el último objeto asociado al ordenamiento de Permuta actual
        /// </summary>
        public object Tag_permuta
        {
            get { return pTag_permuta; }
            set { pTag_permuta = value; }
        }
        #endregion

        #region Lo último seleccionado
        Order_By pVenta;
        /// <summary>
        /// Propiedad para obtener la última selección que el usuario hizo en la parte de ventas normales
        /// </summary>
        public Order_By LastSelected_venta
        {
            get { return pVenta; }
        }

        Order_By pRenta;
        /// <summary>
        /// Propiedad para obtener la última selección que el usuario hizo en la parte de rentas normales
        /// </summary>
        public Order_By LastSelected_renta
        {
            get { return pRenta; }
        }

        Order_By pPermuta;
        /// <summary>
        /// Propiedad para obtener la última selección que el usuario hizo en la parte de Permutas
        /// </summary>
        public Order_By LastSelected_permuta
        {
            get { return pPermuta; }
        }
        #endregion
        
    }
}
