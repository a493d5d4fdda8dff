/*
 * Replaces the day's sale, rental and exchange records from an array of AccionDTO. loadData first
 * drops non-new rows through DeleteData, writes each action's casa ids into afhabanas as a
 * comma-wrapped string, then reads that table back to build a map from action id to casa ids. Each
 * mapped action of type 1, 2 or 3 becomes a tuple in a multi-row INSERT OR IGNORE for venta,
 * permuta or renta, and marks the matching CasaDTO with a flag, expiry date and contact. If any
 * tuple was built, every casa is reloaded through CasaManager and then the collected inserts run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Threading;

using SolraRix;
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using ElriTo.Connection;


internal sealed class ActionSyncManager : Manager
{
    #region Privates

    #region Variables

    internal long LastId = 0;

    #endregion

    #endregion

    #region Constructor

    public ActionSyncManager()
        : base()
    {
    }

    #endregion


	/// <summary>
	/// Metodo que crea una lista de acciones
	/// </summary>
    internal void loadData(AccionDTO[] accionesDeDia)
    {
        // Borrar Acciones Viejas
        DeleteData();

        try
        {
            // Id source for permuta rows. Each row takes the next value by prefix increment, so
            // ids in one call run 1, 2, 3 across all exchange actions instead of coming from the
            // action id.
            long permutaCreadas = 0;

            // Initialize Concatenaters
            var ventasConcatenater = new SolraRix.Concatenater();
            var rentasConcatenater = new SolraRix.Concatenater();
            var permutaConcatenater = new SolraRix.Concatenater();

            // Each concatenater starts with its INSERT header, and value tuples are appended
            // later, so each table gets a single multi-row statement. OR IGNORE makes the database
            // skip tuples that conflict with an existing row instead of failing the statement.
            ventasConcatenater.Add("INSERT OR IGNORE INTO venta (id,id_casa,precio,descripcion,vendida,id_contacto,nuevo) VALUES");
            rentasConcatenater.Add("INSERT OR IGNORE INTO renta (id,id_casa,precio,descripcion,id_servicios,periodo,id_contacto,nuevo) VALUES");
            permutaConcatenater.Add("INSERT OR IGNORE INTO permuta (id,id_casa,condicion,permutada,descripcion,id_contacto,nuevo) VALUES");

            //Que insert va a tener mas de uno
            bool ventaConMasDeUno = false;
            // These flags start false and turn true once the first tuple is appended. They decide
            // whether a comma must precede the next tuple and whether the statement runs at all,
            // since a header with no tuples is not valid SQL.
            bool rentaConMasDeUno = false;
            bool permutaConMasDeUno = false;

            //Guardar las casas de cada habana (accion)
            var habanasConcatenater = new SolraRix.Concatenater();
            // afhabanas is rebuilt from scratch on every call, so links from earlier loads cannot
            // leak into the map built below.
            habanasConcatenater.Add("DELETE FROM afhabanas;");
            foreach (AccionDTO accion in accionesDeDia)
            {
                // Actions without casas get no afhabanas row, so they never enter casasMap and the
                // switch below skips them.
                if (accion.id_casas == null || accion.id_casas.Length == 0)
                {
                    continue;
                }

                // The casa list is stored wrapped in commas, so action 10 with casas [4, 9] yields
                // id 10 and id_casa ',4,9,'. The read-back loop depends on that leading and
                // trailing comma when it strips one character at each end.
                habanasConcatenater.Add("INSERT INTO afhabanas (id,id_casa) VALUES (" + accion.id + ",'," + string.Join(",", accion.id_casas) + ",');");
            }
            // The delete and all the inserts go to the database as one concatenated script, and it
            // must run before the SELECT below reads the table back.
            Master_Manager.DataBase.set_Query(habanasConcatenater.Concatenate());

            //Lista de casas para cada habana
            var casasMap = new Dictionary<long, List<long>>();

            //Este foreach es para crear un mapping entre Habanas y Casas
            foreach (DataRow habanaCasa in Master_Manager.DataBase.LoadData("SELECT id,id_casa FROM afhabanas").Rows)
            {
                //El habanaid
                var habanaId = (long)habanaCasa.ItemArray[0];

                //El id_casa
                var id_casas = (string)habanaCasa.ItemArray[1];

                // Si la casa es vacia que siga
                if (id_casas == string.Empty)
                {
                    continue;
                }

                // String De id_casa de la tabla
                string[] casas = id_casas.Substring(1, id_casas.Length - 2).Split(',');

                // For ',4,9,' the trimmed text is '4,9', which gives casas 4 and 9. long.Parse
                // throws on any piece that is not a number, and that aborts the whole load.
                foreach (string casa in casas)
                {
                    // Parsear la casa
                    long casaId = long.Parse(casa);

                    //Si la habana existe entonces anadirle la casa a la habana existente
                    if (casasMap.ContainsKey(habanaId))
                    {
                        
                        // Casas accumulate in table order, so index 0 holds the first id of the
                        // stored list, which is the only one venta and renta use.
                        casasMap[habanaId].Add(casaId);
                        
                    }

                    //Sino crea una nueva
                    else
                    {
                        casasMap.Add(habanaId, new List<long>(new[] { casaId }));
                    }

                }
            }


            // Las casas que seran updated por esta funcion
            var casaSinFiltro = new CasaDTO();

            // Las casas que pueden ser updated por esta funcion
            CasaDTO[] casasBuscadas = Master_Manager.CasaManager.GetData(casaSinFiltro.id);

            // Indexes the candidate casas by id, and Add throws if GetData returns two casas with
            // the same id. The values are the same objects as in casasBuscadas, so changes made
            // through this dictionary are what gets saved when that array is reloaded.
            var casasPorId = new Dictionary<long, CasaDTO>();

            foreach (var casaBuscada in casasBuscadas)
            {
                casasPorId.Add(casaBuscada.id, casaBuscada);
            }

            //La casa que sera updated
            CasaDTO casaActualizada = null;

            //Rentas, Ventas y permutas se hacen el mismo modo
            foreach (AccionDTO accion in accionesDeDia)
            {
                //Si no contiene la casa que sigua al proximo
                if (!casasMap.ContainsKey(accion.id))
                {
                    // Only actions that produced afhabanas rows reach the switch, and every other
                    // action is dropped.
                    continue;
                }

                // An id_tipo_accion other than 1, 2 or 3 matches no case, so that action produces
                // no row.
                switch (accion.id_tipo_accion)
                {
                    //Venta
                    case 1:

                        //Initialize Venta
                        var venta = new VentaDTO();

                        //El id de la casa
                        long id_casa = casasMap[accion.id][0];

                        // A venta reuses the action id as its row id and takes only the first
                        // linked casa. Any further casas of the action are ignored.
                        venta.id = accion.id;
                        venta.id_casa = id_casa;
                        venta.precio = accion.precio;
                        venta.descripcion = accion.descripcion;
                        venta.vendida = accion.accion_cumplida;
                        venta.id_contacto = accion.id_contacto;

                        // A comma goes before every tuple except the first, which gives header
                        // (a),(b),(c).
                        if (ventaConMasDeUno)
                        {
                            ventasConcatenater.Add(",");
                        }

                        // Text goes through EscapeSql inside single quotes, so a null description
                        // is written as ''. nuevo comes from the new DTO, not from the action.
                        ventasConcatenater.Add(
                            "(" + venta.id + "," +
                            venta.id_casa + "," +
                            venta.precio + ",'" +
                            EscapeSql(venta.descripcion) + "'," +
                            (venta.vendida ? "true" : "false") + "," +
                            venta.id_contacto + "," +
							(venta.nuevo ? "true":"false") + ")"
                            );

                        // The indexer throws KeyNotFoundException if the casa is not among the
                        // ones GetData returned. That aborts the load before any insert runs, but
                        // after DeleteData and the afhabanas rewrite have already happened.
                        casaActualizada = casasPorId[id_casa];
                        casaActualizada.vende = true;
                        casaActualizada.fecha_vencimiento = accion.fecha_vencimiento;
                        casaActualizada.id_contacto = venta.id_contacto;

                        ventaConMasDeUno = true;
                        break;

                    //Permuta
                    case 2:
                        //Mirar si hay multiple casas en las cuales se hace la misma permuta
                        List<long> casasParaPermuta = casasMap[accion.id];

                        //Initialize Permuta
                        var permuta = new PermutaDTO();

                        // Unlike venta and renta, a permuta writes one row per linked casa, each
                        // with its own generated id, and flags every one of those casas.
                        for (var i = 0; i < casasParaPermuta.Count; i++)
                        {
                            //La casa para permuta
                            id_casa = casasParaPermuta[i];

                            // With casas [4, 9] and no earlier permutas in this call, the rows get
                            // ids 1 and 2.
                            permuta.id = ++permutaCreadas;
                            permuta.id_casa = id_casa;
                            permuta.condicion = accion.condicion;
                            permuta.permutada = accion.accion_cumplida;
                            permuta.descripcion = accion.descripcion;
                            permuta.id_contacto = accion.id_contacto;

                            if (permutaConMasDeUno)
                            {
                                permutaConcatenater.Add(",");
                            }

                            permutaConcatenater.Add(
                                "(" + permuta.id + "," +
                                permuta.id_casa + ",'" +
                                EscapeSql(permuta.condicion) + "'," +
                                (permuta.permutada ? "true" : "false") + ",'" +
                                EscapeSql(permuta.descripcion) + "'," +
                                permuta.id_contacto + "," +
								(permuta.nuevo ? "true":"false") + ")"
                                );

                            casaActualizada = casasPorId[id_casa];
                            casaActualizada.permuta = true;
                            casaActualizada.fecha_vencimiento = accion.fecha_vencimiento;
                            casaActualizada.id_contacto = permuta.id_contacto;

                            permutaConMasDeUno = true;
                        }
                        break;

                    //Renta
                    case 3:

                        //Initialize Renta
                        var renta = new RentaDTO();

                        //El id de la casa
                        id_casa = casasMap[accion.id][0];

                        // Renta, like venta, reuses the action id and takes only the first linked
                        // casa.
                        renta.id = accion.id;
                        renta.id_casa = id_casa;
                        renta.precio = accion.precio;
                        renta.periodo = accion.periodo;
                        renta.descripcion = accion.descripcion;
                        renta.id_contacto = accion.id_contacto;
                        renta.id_servicios = accion.id_servicios;

                        // Si hay servicios
                        string servicios = string.Empty;
                        // Services are stored in the same comma-wrapped form as afhabanas, so [2,
                        // 5] becomes ',2,5,'. A null or empty list is stored as ''.
                        if (renta.id_servicios != null && renta.id_servicios.Length != 0)
                        {
                            servicios = ",";
                            for (int i = 0; i < renta.id_servicios.Length; i++)
                            {
                                servicios += renta.id_servicios[i] + ",";
                            }
                        }

                        if (rentaConMasDeUno)
                        {
                            rentasConcatenater.Add(",");
                        }
                        // The tuple order must match the header: id, id_casa, precio, descripcion,
                        // id_servicios, periodo, id_contacto, nuevo.
                        rentasConcatenater.Add("(" + renta.id + "," + renta.id_casa + "," + renta.precio + ",'" + EscapeSql(renta.descripcion) + "','" + servicios + "'," + renta.periodo + "," + renta.id_contacto + "," + (renta.nuevo ? "true":"false") +  ")");

                        casaActualizada = casasPorId[id_casa];
                        casaActualizada.renta = true;
                        casaActualizada.fecha_vencimiento = accion.fecha_vencimiento;
                        casaActualizada.id_contacto = renta.id_contacto;

                        rentaConMasDeUno = true;
                        break;
                }
            }




            //updatear casas
            if (ventaConMasDeUno || rentaConMasDeUno || permutaConMasDeUno)
            {
                // The casa table is replaced with casasBuscadas, which now carries the vende,
                // renta and permuta flags, expiry dates and contacts set above. This happens
                // before the action inserts, and only when at least one tuple was built.
                Master_Manager.CasaManager.DeleteData();
                Master_Manager.CasaManager.loadData(casasBuscadas);
            }

            //Create Ventas
            if (ventaConMasDeUno)
            {
                // Each statement runs only when its flag is set, so a table that got no tuples is
                // left untouched.
                Master_Manager.DataBase.set_Query(ventasConcatenater.Concatenate());
            }

            //Create Permuta
            if (permutaConMasDeUno)
            {
                Master_Manager.DataBase.set_Query(permutaConcatenater.Concatenate());
            }

            //Create Rantas
            if (rentaConMasDeUno)
            {
                Master_Manager.DataBase.set_Query(rentasConcatenater.Concatenate());
            }
        }

        catch (Exception) { throw; }
    }

	/// <summary>
	/// Metodo que borra las acciones vencidas
	/// </summary>
    internal void DeleteData()
    {
        // Only rows whose nuevo is false are removed. Rows marked nuevo survive and are kept
        // across loads.
        Master_Manager.DataBase.set_Query("DELETE FROM venta WHERE NOT nuevo");
        Master_Manager.DataBase.set_Query("DELETE FROM permuta WHERE NOT nuevo");
        Master_Manager.DataBase.set_Query("DELETE FROM renta WHERE NOT nuevo");
    }

    /// <summary>
    /// Metodo que escapa las comillas simples de un texto que va dentro del SQL
    /// </summary>
    private static string EscapeSql(string value)
    {
        // Doubles each single quote so the text stays inside its SQL literal: it's becomes it''s.
        // A null passes through as null, and string concatenation then writes it as empty.
        return value == null ? null : value.Replace("'", "''");
    }
}
