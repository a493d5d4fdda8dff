using System;
using System.Text;
using System.Data;
using System.Data.SQLite;
using SolraRix;
using SolraRix.Model;
using SolraRix.Model.Managers;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    /// <summary>
    /// Manager - BusquedaWindow
    /// A traves de esta clase se realizan todas las busquedas de ventas.
    /// </summary>
    public class BusquedaVentaManager: BusquedaManager
    {
        public BusquedaVentaManager()
            : base()
        {
        }

        /// <summary>
        /// Busca todas las ventas con sus casas asociadas según un patrón de búsqueda dado
        /// </summary>
        /// <param name="venta">VentaDTO.</param>
        /// <returns>Resultado de la consulta</returns>
        public BusquedaVentaResultDTO[] GetData(BusquedaVentaDTO venta)
        {
            return SearchVentas(venta, false);
        }

        /// <summary>
        /// Busca todas las ventas con sus casas asociadas según un patrón de búsqueda dado
        /// </summary>
        /// <param name="venta">Patron de busqueda VentaDTO.</param>
        /// <param name="bd">Contexto de datos a usar.</param>
        /// <returns>Resultado de la consulta</returns>
        public BusquedaVentaResultDTO[] GetData(BusquedaVentaDTO venta, DataBase bd)
        {
            return SearchVentas(venta, false, bd);
        }

        /// <summary>
        /// Busqueda general usada por lgs metodos de esta clase
        /// </summary>
        /// <param name="venta">Patron de busqueda VentaDTO.</param>
        /// <param name="bGenerator">Determina si la busqueda es usada por el generador.</param>
        /// <returns>Resultado de la consulta</returns>
        internal BusquedaVentaResultDTO[] SearchVentas( BusquedaVentaDTO venta, bool bGenerator)
        {
            // Uses the shared Master_Manager database when the caller gives none.
            return SearchVentas(venta, bGenerator, Master_Manager.DataBase);
        }

        /// <summary>
        /// Busqueda general usada por lgs metodos de esta clase
        /// </summary>
        /// <param name="venta">Patron de busqueda VentaDTO.</param>
        /// <param name="bGenerator">Determina si la busqueda es usada por el generador.</param>
        /// <param name="bd">Motor de base de datos a usar.</param>
        /// <returns>Resultado de la consulta</returns>
        internal BusquedaVentaResultDTO[] SearchVentas(BusquedaVentaDTO venta, bool bGenerator, DataBase bd)
        {
            if (venta == null)
            {
                throw new ArgumentNullException("Parámetro inválido. La estructura de búsqueda no puede ser una referencia nula");
            }

            // A fresh DTO holds the default filter values. A price filter is added only when the
            // caller changed it, so a bound equal to the default means "no bound".
            BusquedaVentaDTO VentDefault = new BusquedaVentaDTO();

            // The column order casa.* then venta.* is what the positional reads in the loop below
            // depend on.
            string SelectCommand = "SELECT DISTINCT casa.*, venta.* FROM venta INNER JOIN  casa ON venta.id_casa=casa.id";      
            
            // The inner join with contacto drops ventas whose casa has no matching contacto row,
            // which hides them when gestores are not shown.
            if (!venta.mostrar_gestores) 
            {
                SelectCommand += " INNER JOIN contacto ON casa.id_contacto=contacto.id";
            }
            if (bGenerator)
            {
                SelectCommand += StringResources.GetString(-114111770);
            }
            
            // Construccion del filtro de busqeuda para las casas.
            string sWhere = Construct_cmd_casa(venta);

            if (venta.precio_min != VentDefault.precio_min) 
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " venta.precio >=" + venta.precio_min.ToString();
            }


            if (venta.precio_max != VentDefault.precio_max) 
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " venta.precio <=" + venta.precio_max.ToString();
            }

            if (!venta.mostrar_vendidas)
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " venta.vendida=0 ";
            }

            if (venta.mostrar_nuevos)
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " venta.nuevo=1 ";
            }

            // Each condition is prefixed with AND only when one already exists, so WHERE is added
            // only if at least one filter applied.
            if (sWhere.Length > 0)
                SelectCommand += " WHERE " + sWhere;

            // **********************************************************
            // y le aplico el orden asociado a los criterios de ordenacion
            // **********************************************************
            SelectCommand += Master_Manager.OrderByManager.GetVentaOrderClause();

            // primero obtengo todos los registros de la consulta
            string sLimit;
            // Paging applies only when cantidad > 0 and desde >= 0. For example, cantidad 20 and
            // desde 40 give " LIMIT 20 OFFSET 40", which is rows 41 to 60. Any other values return
            // every row.
            if(venta.elementos_cantidad <= 0 || venta.elementos_desde <= -1)
                sLimit = "";
            else
                sLimit = " LIMIT " + venta.elementos_cantidad.ToString() + " OFFSET " + venta.elementos_desde.ToString();

            SelectCommand += sLimit;

            //consulta con resultado en datatable.
            DataRowCollection todos = bd.LoadData(SelectCommand).Rows;

            // instancio el array de datatable "results"
            BusquedaVentaResultDTO[] results = new BusquedaVentaResultDTO[todos.Count];
            int x = 0;

            // Venta columns start at index 34 because the SELECT puts casa.* first and ReadCasaDto
            // reads casa columns 0 to 33. Adding a column to casa shifts every venta index, so
            // this offset must move with it.
            int iIndex = 34;

            //Se navega por la lista que tiene todos los registros de la consulta, se recupera la casa, la venta
            //y se construye una nueva DataRow que es la que se inserta en "results"
            foreach (DataRow drRow in todos)
            {
                CasaDTO casa = CasaManager.ReadCasaDto(drRow);

                VentaDTO ventaDTO = new VentaDTO();

                int iTmp = iIndex;

                // SQLite integers come back boxed as Int64, so the unboxing cast needs long. A
                // NULL id would throw InvalidCastException.
                ventaDTO.id = (long)drRow.ItemArray[iTmp];
                ventaDTO.id_casa = casa.id;
                // Convert.ToInt32 throws OverflowException for a stored price outside the int
                // range.
                ventaDTO.precio = System.Convert.ToInt32((long)drRow.ItemArray[++iTmp]);
                ventaDTO.descripcion = (drRow.ItemArray[++iTmp] is string) ? (string)drRow.ItemArray[iTmp] : string.Empty;
                ventaDTO.vendida = ((long)drRow.ItemArray[++iTmp] == 0) ? false : true;
                // The pre-increments leave iTmp at 37 (id 34, precio 35, descripcion 36, vendida
                // 37), so iTmp + 3 reads nuevo from index 40 and skips columns 38 and 39.
                ventaDTO.nuevo = ((long)drRow.ItemArray[iTmp + 3] == 0) ? false : true;

                BusquedaVentaResultDTO busquedaResultDTO = new BusquedaVentaResultDTO();
                busquedaResultDTO.SetCasa(casa);
                busquedaResultDTO.venta = ventaDTO;
                
                results[x] = busquedaResultDTO;
                
                x++;
            }

            return results;
        }

        /// <summary>
        /// Mètodo que inserta una venta especificada por parámetros almacenandola en la Base de Datos
        /// </summary>
        /// <param name="venta">datos de la venta a almacenar</param>
        internal void InsertVenta(VentaDTO venta)
        {
            // Booleans are stored as 1/0, the same values SearchVentas compares against zero when
            // reading vendida and nuevo.
            Master_Manager.DataBase.set_Query("INSERT INTO venta (id_casa,precio,descripcion,vendida,nuevo) VALUES(" + venta.id_casa.ToString() + "," + venta.precio.ToString() + ",'" + EscapeSql(venta.descripcion) + "'," + ((venta.vendida)?"1":"0") + "," + ((venta.nuevo)?"1":"0") + ")");
        }

        /// <summary>
        /// Mètodo que actualiza una venta especificada por parámetros almacenandola en la Base de Datos
        /// </summary>
        /// <param name="venta">datos de la venta a actualizar</param>
        internal void UpdateVenta(VentaDTO venta)
        {
            // Rows are matched by id_casa, not by venta id, so every venta of that casa receives
            // these values.
            Master_Manager.DataBase.set_Query("UPDATE venta SET precio="+venta.precio+",descripcion='"+EscapeSql(venta.descripcion)+"',vendida="+((venta.vendida)?"1":"0")+",nuevo="+((venta.nuevo)?"1":"0")+" WHERE id_casa="+venta.id_casa);    
        }

        private static string EscapeSql(string value)
        {
            // Null becomes an empty string, and each single quote is doubled, so O'Neil is stored
            // as O''Neil.
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
