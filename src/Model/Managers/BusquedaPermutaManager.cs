using System;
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
    /// A traves de esta clase se realizan todas las busquedas de permutas.
    /// </summary>
    public class BusquedaPermutaManager: BusquedaManager
    {
        public BusquedaPermutaManager()
            : base()
        {
        }

        /// <summary>
        /// Busca todas las permutas con sus casas asociadas según un patrón de búsqueda dado
        /// </summary>
        /// <param name="permuta">PermutaDTO.</param>
        /// <returns>Resultado de la consulta</returns>
        public BusquedaPermutaResultDTO[] GetData(BusquedaPermutaDTO permuta)
        {
            return SearchPermutas(permuta, false);
        }

        /// <summary>
        /// Busca todas las permutas con sus casas asociadas según un patrón de búsqueda dado
        /// </summary>
        /// <param name="permuta">Patron de busqueda PermutaDTO.</param>
        /// <param name="bd">Contexto de datos a usar.</param>
        /// <returns>Resultado de la consulta</returns>
        public BusquedaPermutaResultDTO[] GetData(BusquedaPermutaDTO permuta, DataBase bd)
        {
            return SearchPermutas(permuta, false, bd);
        }

        /// <summary>
        /// Busqueda general usada por lgs metodos de esta clase
        /// </summary>
        /// <param name="permuta">Patron de busqueda PermutaDTO.</param>
        /// <param name="bGenerator">Determina si la busqueda es usada por el generador.</param>
        /// <returns>Resultado de la consulta</returns>
        internal BusquedaPermutaResultDTO[] SearchPermutas( BusquedaPermutaDTO permuta, bool bGenerator)
        {
            return SearchPermutas(permuta, bGenerator, Master_Manager.DataBase);
        }

        /// <summary>
        /// Busqueda general usada por lgs metodos de esta clase
        /// </summary>
        /// <param name="permuta">Patron de busqueda PermutaDTO.</param>
        /// <param name="bGenerator">Determina si la busqueda es usada por el generador.</param>
        /// <param name="bd">Motor de base de datos a usar.</param>
        /// <returns>Resultado de la consulta</returns>
        internal BusquedaPermutaResultDTO[] SearchPermutas(BusquedaPermutaDTO permuta, bool bGenerator, DataBase bd)
        {
            // Fails fast on null, before any SQL is built.
            if (permuta == null)
            {
                throw new ArgumentNullException("Parámetro inválido. La estructura de búsqueda no puede ser una referencia nula");
            }

            BusquedaPermutaDTO PermDefault = new BusquedaPermutaDTO();

            // DISTINCT removes rows repeated by the joins added below.
            string SelectCommand = "SELECT DISTINCT casa.*, permuta.* FROM permuta INNER JOIN  casa ON permuta.id_casa=casa.id";      
            
            // When gestores are hidden, this inner join keeps only houses whose id_contacto
            // matches a contacto row.
            if (!permuta.mostrar_gestores) 
            {
                SelectCommand += " INNER JOIN contacto ON casa.id_contacto=contacto.id";
            }
            // A LEFT join keeps a permuta whose condicion has no condiciones row. Such a row still
            // drops out once a condicion range is set, because a NULL valor fails the comparison.
            SelectCommand += " LEFT OUTER JOIN condiciones ON permuta.condicion=condiciones._key";
            if (bGenerator)
            {
                // For the generator, only houses with a favorito row marked permuta=1 are
                // returned.
                SelectCommand += " INNER JOIN favorito ON favorito.id_casa=casa.id AND favorito.permuta=1";
            }
            
            // Construccion del filtro de busqeuda para las casas.
            string sWhere = Construct_cmd_casa(permuta);
            

            if (permuta.condicion_inicial != PermDefault.condicion_inicial) 
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " condiciones.valor >=" + permuta.condicion_inicial.ToString() + " ";
            }


            if (permuta.condicion_final != PermDefault.condicion_final) 
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " condiciones.valor <=" + permuta.condicion_final.ToString() + " ";
            }

            if (!permuta.mostrar_permutadas)
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " permuta.permutada=0 ";
            }

            if (permuta.mostrar_nuevos)
            {
                if (sWhere.Length > 0)
                    sWhere += " AND ";

                sWhere += " permuta.nuevo=1 ";
            }

            if (sWhere.Length > 0)
                SelectCommand += " WHERE " + sWhere;

            // **********************************************************
            // y le aplico el orden asociado a los criterios de ordenacion
            // **********************************************************
            SelectCommand += Master_Manager.OrderByManager.GetPermutaOrderClause();

            // primero obtengo todos los registros de la consulta
            string sLimit;
            // Paging applies only with a positive count and a start of zero or more; otherwise
            // every row is returned. Example: cantidad 20, desde 40 gives "LIMIT 20 OFFSET 40",
            // the third page of 20.
            if(permuta.elementos_cantidad <= 0 || permuta.elementos_desde <= -1)
                sLimit = "";
            else
                sLimit = " LIMIT " + permuta.elementos_cantidad.ToString() + " OFFSET " + permuta.elementos_desde.ToString();

            // LIMIT follows the ORDER BY clause, so pages are cut from the sorted result.
            SelectCommand += sLimit;

            //consulta con resultado en datatable.
            DataRowCollection todos = bd.LoadData(SelectCommand).Rows;

            // instancio el array de datatable "results"
            BusquedaPermutaResultDTO[] results = new BusquedaPermutaResultDTO[todos.Count];
            int x = 0;

            // casa.* comes first in the SELECT, so permuta columns are read by position starting
            // here. These offsets must change if either table's columns are added or reordered.
            int iIndex = 34;
            
            //Se navega por la lista que tiene todos los registros de la consulta, se recupera la casa, la permuta
            //y se construye una nueva DataRow que es la que se inserta en "results"
            foreach (DataRow drRow in todos)
            {
                CasaDTO casa = CasaManager.ReadCasaDto(drRow);

                PermutaDTO permutaDTO = new PermutaDTO();

                // iTmp restarts for every row. Each ++iTmp moves to the next column before it is
                // read.
                int iTmp = iIndex;

                permutaDTO.id = (long)drRow.ItemArray[iTmp];
                permutaDTO.id_casa = casa.id;
                // A non-string value such as DBNull becomes an empty string.
                permutaDTO.condicion = (drRow.ItemArray[++iTmp] is string) ? (string)drRow.ItemArray[iTmp] : string.Empty;
                permutaDTO.descripcion = (drRow.ItemArray[++iTmp] is string) ? (string)drRow.ItemArray[iTmp] : string.Empty;
                permutaDTO.permutada = ((long)drRow.ItemArray[++iTmp]) == 0 ? false : true;
                // iTmp + 3 reaches nuevo by skipping two columns, without moving iTmp.
                permutaDTO.nuevo = ((long)drRow.ItemArray[iTmp + 3]) == 0 ? false : true;

                BusquedaPermutaResultDTO busquedaResultDTO = new BusquedaPermutaResultDTO();
                busquedaResultDTO.SetCasa(casa);
                busquedaResultDTO.permuta = permutaDTO;
                
                results[x] = busquedaResultDTO;
                
                x++;
            }

            return results;
        }

        /// <summary>
        /// Mètodo que inserta una permuta especificada por parámetros almacenandola en la Base de Datos
        /// </summary>
        /// <param name="permuta">datos de la permuta a almacenar</param>
        internal void InsertPermuta(PermutaDTO permuta)
        {
            // Text fields go through EscapeSql. Numbers are written as literals and booleans as 1
            // or 0.
            Master_Manager.DataBase.set_Query("INSERT INTO permuta (id_casa,condicion,descripcion,permutada,nuevo) VALUES(" + permuta.id_casa.ToString() + ",'" + EscapeSql(permuta.condicion) + "','" + EscapeSql(permuta.descripcion) + "'," + ((permuta.permutada)?"1":"0") + "," + ((permuta.nuevo)?"1":"0") + ")");
        }

        /// <summary>
        /// Mètodo que actualiza una permuta especificada por parámetros almacenandola en la Base de Datos
        /// </summary>
        /// <param name="permuta">datos de la permuta a actualizar</param>
        internal void UpdatePermuta(PermutaDTO permuta)
        {
            // Rows are matched by id_casa, so every permuta row of that house receives these
            // values.
            Master_Manager.DataBase.set_Query("UPDATE permuta SET condicion='"+EscapeSql(permuta.condicion)+"',descripcion='"+EscapeSql(permuta.descripcion)+"',permutada="+((permuta.permutada)?"1":"0")+",nuevo="+((permuta.nuevo)?"1":"0")+" WHERE id_casa="+permuta.id_casa);    
        }

        private static string EscapeSql(string value)
        {
            // Null becomes empty text, and each single quote is doubled for a quoted SQL literal.
            // For example, it's is written as it''s.
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
