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
    /// A traves de esta clase se realizan todas las busquedas de rentas.
    /// </summary>
    public class BusquedaRentaManager: BusquedaManager
    {
        public BusquedaRentaManager()
            : base()
        {
        }

        /// <summary>
        /// Busca todas las rentas con sus casas asociadas según un patrón de búsqueda dado
        /// </summary>
        /// <param name="renta">RentaDTO.</param>
        /// <returns>Resultado de la consulta</returns>
        public BusquedaRentaResultDTO[] GetData(BusquedaRentaDTO renta)
        {
            return SearchRentas(renta, false);
        }

        /// <summary>
        /// Busca todas las rentas con sus casas asociadas según un patrón de búsqueda dado
        /// </summary>
        /// <param name="renta">Patron de busqueda RentaDTO.</param>
        /// <param name="bd">Contexto de datos a usar.</param>
        /// <returns>Resultado de la consulta</returns>
        public BusquedaRentaResultDTO[] GetData(BusquedaRentaDTO renta, DataBase bd)
        {
            return SearchRentas(renta, false, bd);
        }

        /// <summary>
        /// Busqueda general usada por lgs metodos de esta clase
        /// </summary>
        /// <param name="renta">Patron de busqueda RentaDTO.</param>
        /// <param name="bGenerator">Determina si la busqueda es usada por el generador.</param>
        /// <returns>Resultado de la consulta</returns>
        internal BusquedaRentaResultDTO[] SearchRentas( BusquedaRentaDTO renta, bool bGenerator)
        {
            return SearchRentas(renta, bGenerator, Master_Manager.DataBase);
        }

        /// <summary>
        /// Busqueda general usada por lgs metodos de esta clase
        /// </summary>
        /// <param name="renta">Patron de busqueda RentaDTO.</param>
        /// <param name="bGenerator">Determina si la busqueda es usada por el generador.</param>
        /// <param name="bd">Motor de base de datos a usar.</param>
        /// <returns>Resultado de la consulta</returns>
        internal BusquedaRentaResultDTO[] SearchRentas(BusquedaRentaDTO renta, bool bGenerator, DataBase bd)
        {
            if (renta == null)
            {
                throw new ArgumentNullException("Parámetro inválido. La estructura de búsqueda no puede ser una referencia nula");
            }

            BusquedaRentaDTO RentDefault = new BusquedaRentaDTO();

            string SelectCommand = "SELECT DISTINCT casa.*, renta.* FROM renta INNER JOIN  casa ON renta.id_casa=casa.id";      
            
            if (!renta.mostrar_gestores) 
            {
                SelectCommand += " INNER JOIN contacto ON casa.id_contacto=contacto.id";
            }
            if (bGenerator)
            {
                // For the generator, extra join text is taken from StringResources.
                SelectCommand += StringResources.GetString(-114113137);
            }
            
            // Construccion del filtro de busqeuda para las casas.
            string sWhere = Construct_cmd_casa(renta);            

            // The default check and the empty check are combined here. Because && short-circuits,
            // Length is only read once the value differs from the default.
            if (renta.id_servicios != RentDefault.id_servicios && renta.id_servicios.Length > 0)
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                if (renta.id_servicios.Length > 1)
                {
                    sWhere += "(";
                }

                for (int i = 0, indexLast = renta.id_servicios.Length - 1; i < renta.id_servicios.Length; i++)
                {
                    // Example: the stored list ",1,5," matches service 1 through '%,1,%', but
                    // ",12," does not.
                    sWhere += " renta.id_servicios LIKE '%," + renta.id_servicios[i].ToString() + ",%'";  // el caracter ',' se utiliza como separador de cadenas

                    if (i < indexLast)
                    {
                        // There is no trailing space after OR, because each term above starts with
                        // its own space.
                        sWhere += " OR";
                    }
                }

                if (renta.id_servicios.Length > 1)
                {
                    sWhere += ")";
                }
            }

            if (renta.precio_min != RentDefault.precio_min)
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " renta.precio >=" + renta.precio_min.ToString();
            }


            if (renta.precio_max != RentDefault.precio_max)
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " renta.precio <=" + renta.precio_max.ToString();
            }

            if (renta.mostrar_nuevos)
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " renta.nuevo=1 ";
            }

            if (sWhere.Length > 0)
                SelectCommand += " WHERE " + sWhere;

            // **********************************************************
            // y le aplico el orden asociado a los criterios de ordenacion
            // **********************************************************
            SelectCommand += Master_Manager.OrderByManager.GetRentaOrderClause();

            // primero obtengo todos los registros de la consulta
            string sLimit;
            if(renta.elementos_cantidad <= 0 || renta.elementos_desde <= -1)
                sLimit = "";
            else
                sLimit = " LIMIT " + renta.elementos_cantidad.ToString() + " OFFSET " + renta.elementos_desde.ToString();

            SelectCommand += sLimit;
                
            //consulta con resultado en datatable.
            DataRowCollection todos = bd.LoadData(SelectCommand).Rows;

            // instancio el array de datatable "results"
            BusquedaRentaResultDTO[] results = new BusquedaRentaResultDTO[todos.Count];
            int x = 0;

            // Renta columns follow casa.* and are read by position from here. These offsets must
            // change if either table's columns are added or reordered.
            int iIndex = 34;
            
            //Se navega por la lista que tiene todos los registros de la consulta, se recupera la casa, la renta
            //y se construye una nueva DataRow que es la que se inserta en "results"
            foreach (DataRow drRow in todos)
            {
                CasaDTO casa = CasaManager.ReadCasaDto(drRow);

                RentaDTO rentaDTO = new RentaDTO();

                int iTmp = iIndex;

                rentaDTO.id = (long)drRow.ItemArray[iTmp];
                rentaDTO.id_casa = casa.id;
                // precio is unboxed as long and narrowed to int. Convert.ToInt32 throws
                // OverflowException outside the int range instead of wrapping.
                rentaDTO.precio = System.Convert.ToInt32((long)drRow.ItemArray[++iTmp]);
                rentaDTO.descripcion = (drRow.ItemArray[++iTmp] is string) ? (string)drRow.ItemArray[iTmp] : string.Empty;

                // Services are stored as ",a,b,", so Split yields an empty first and last element.
                // Example: ",3,8," splits into "", "3", "8", "" and gives {3, 8}.
                string[] sextrascasa = (drRow.ItemArray[++iTmp] is string) ? ((string)drRow.ItemArray[iTmp]).Split(',') : null;
                // Fewer than three parts, as with "" or ",", means there are no ids.
                if ((sextrascasa == null) || (sextrascasa.Length < 3))
                {
                    rentaDTO.id_servicios = null;
                }
                else
                {
                    rentaDTO.id_servicios = new long[sextrascasa.Length - 2];
                    
                    // ++i in the condition starts reading at index 1 and stops before the last
                    // element, skipping both empty ends. i - 1 maps each value back to a
                    // zero-based slot.
                    for ( int i = 0, indexLast = sextrascasa.Length - 1; (++i) < indexLast; )
                    {
                        // long.Parse throws on any element that is not a whole number.
                        rentaDTO.id_servicios[i - 1] = long.Parse(sextrascasa[i]);
                    }
                }

                // Callers always get a non-null array, which is empty when there are no services.
                if (rentaDTO.id_servicios == null)
                {
                    rentaDTO.id_servicios = new long[0];
                }

                // Unboxing with (int) needs the column to hold a boxed Int32; any other type
                // throws InvalidCastException.
                rentaDTO.periodo = (int)drRow.ItemArray[++iTmp];
                // A value that is not a DateTime, such as DBNull, becomes DateTime.MinValue.
                rentaDTO.fecha_reserva = (drRow.ItemArray[++iTmp] is DateTime) ? (DateTime)drRow.ItemArray[iTmp] : DateTime.MinValue;
                rentaDTO.dias_reserva = (int)drRow.ItemArray[++iTmp];
                // iTmp + 3 reaches nuevo by skipping two columns, without moving iTmp.
                rentaDTO.nuevo = ((long)drRow.ItemArray[iTmp + 3] == 0) ? false : true;

                BusquedaRentaResultDTO busquedaResultDTO = new BusquedaRentaResultDTO();
                busquedaResultDTO.SetCasa(casa);
                busquedaResultDTO.renta = rentaDTO;
                
                results[x] = busquedaResultDTO;
                
                x++;
            }

            return results;
        }

        /// <summary>
        /// Mètodo que inserta una renta especificada por parámetros almacenandola en la Base de Datos
        /// </summary>
        /// <param name="renta">datos de la renta a almacenar</param>
        internal void InsertRenta(RentaDTO renta)
        {
            string servicios = string.Empty;

            // id_servicios must be non-null here, because Length is read directly. The list is
            // stored quoted, with leading and trailing commas: {3,8} becomes ',3,8,', which suits
            // both the LIKE search and the Split in SearchRentas. An empty list stores ''.
            if (renta.id_servicios.Length > 0)
            {
                servicios = "',";

                for (int i = 0; i < renta.id_servicios.Length; i++)
                {
                    servicios += renta.id_servicios[i].ToString() + ",";
                }

                servicios += ("'");
            }
            else
            {
                servicios = "''";
            }

            Master_Manager.DataBase.set_Query(
                "INSERT INTO renta (id_casa,precio,descripcion,id_servicios,periodo,fecha_reserva,dias_reserva,nuevo) VALUES(" +
                    renta.id_casa.ToString() + "," +
                    renta.precio.ToString() + ",'" +
                    EscapeSql(renta.descripcion) + "'," +
                    servicios + "," +
                    renta.periodo.ToString() + ",'" +
                    Utils.ConvertDateTimeToDateBD(renta.fecha_reserva) + "'," +
                    renta.dias_reserva.ToString() + "," +
                    ((renta.nuevo) ? "1" : "0") +
                ")");
        }

        /// <summary>
        /// Mètodo que actualiza una renta especificada por parámetros almacenandola en la Base de Datos
        /// </summary>
        /// <param name="renta">datos de la renta a actualizar</param>
        internal void UpdateRenta(RentaDTO renta)
        {
            string servicios = string.Empty;

            // This builds the same ",a,b," form as InsertRenta, but here the quotes are part of
            // the SQL text. An empty list stores ''.
            if (renta.id_servicios.Length > 0)
            {
                servicios = ",";

                for (int i = 0; i < renta.id_servicios.Length; i++)
                {
                    servicios += renta.id_servicios[i].ToString() + ",";
                }
            }

            // Rows are matched by id_casa, so every renta row of that house receives these values.
            Master_Manager.DataBase.set_Query(
                "UPDATE renta SET precio=" +
                renta.precio.ToString() + ",descripcion='" +
                EscapeSql(renta.descripcion) + "',id_servicios='" +
                servicios + "',periodo=" +
                renta.periodo.ToString() + ",fecha_reserva='" +
                Utils.ConvertDateTimeToDateBD(renta.fecha_reserva) + "',dias_reserva=" +
                renta.dias_reserva.ToString() + ",nuevo=" +
                ((renta.nuevo) ? "1" : "0") +
                " WHERE id_casa=" +
                renta.id_casa);    
        }

        private static string EscapeSql(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
