/*
 * Builds the text of a SQL condition over the Casa table from the criteria in a BusquedaDTO.
 * Construct_cmd_casa appends one test for each criterion that differs from a freshly created
 * BusquedaDTO and joins the tests with AND. List criteria become OR groups of equalities, range
 * criteria become inclusive >= or <= tests, and flags add fixed tests on mostrar,
 * fecha_vencimiento and visita_virtual.
 */
using System;

using SolraRix.Model.DTO;


namespace SolraRix.Model.Managers
{
    public class BusquedaManager : Manager
    {
        public BusquedaManager() : base() { }

        #region Constructores de Strings
        /// <summary>
        /// Devuelve una subcadena de condicion lógica SQL que puede ser concatenada
        /// con otras condiciones en una sentencia WHERE tomando como criterios los
        /// parametros de búsqueda del objeto BusquedaDTO
        /// </summary>
        /// <param name="param">Los criterios de lusqueda</param>
        protected string Construct_cmd_casa(BusquedaDTO param)
        {
            // The default instance is the baseline: a field equal to its default adds nothing. For
            // array fields, != compares references, not contents, so an array with the same
            // contents as the default still passes; the Length > 0 check then skips empty arrays.
            BusquedaDTO porDefecto = new BusquedaDTO();
            String cmd_str = string.Empty;

            // Casa.mostrar == 1 is added here when mostrar_gestores is off, and again below when
            // mostrar_ocultas is off.
            if (!param.mostrar_gestores)
                cmd_str += "Casa.mostrar == 1";

            #region Provincia

            // Several ids become an OR group in parentheses, so the surrounding ANDs bind to the
            // whole group. {2,5} gives (Casa.id_provincia=2 OR Casa.id_provincia=5); {2} gives
            // Casa.id_provincia=2.
            if (param.id_provincia != porDefecto.id_provincia)
                if (param.id_provincia.Length > 0)
                {
                    // AND is prepended only when the string already holds a test, so the fragment
                    // never starts with a connector.
                    if (cmd_str.Length > 0) cmd_str += " AND ";

                    if(param.id_provincia.Length>1)  cmd_str += "(";
                    // min is the last index; OR follows every id except that one, so no connector
                    // trails the group.
                    for (int i = 0, max = param.id_provincia.Length, min = max - 1; i < max; i++)
                    {
                        cmd_str += "Casa.id_provincia=" + param.id_provincia[i].ToString();
                        if (i < min) cmd_str += " OR ";
                    }
                    if (param.id_provincia.Length > 1)  cmd_str += ")";
                }
            #endregion

            #region Localidad/Municipio

            #region Municipio

            // Municipio ids use the same pattern and are ANDed with the provincia group, so a
            // house must match one id from each group present.
            if (param.id_municipio != porDefecto.id_municipio)
                if (param.id_municipio.Length > 0)
                {
                    if (cmd_str.Length > 0) cmd_str += " AND ";

                    if(param.id_municipio.Length > 1)  cmd_str += "(";
                    for (int i = 0, max = param.id_municipio.Length, min = max - 1; i < max; i++)
                    {
                        cmd_str += "Casa.id_municipio=" + param.id_municipio[i].ToString();
                        if (i < min) cmd_str += " OR ";
                    }
                    if (param.id_municipio.Length > 1)  cmd_str += ")";
                }

            #endregion

            #region Localidad

            // Localidad ids form a third group, ANDed with the other location groups.
            if (param.id_localidad != porDefecto.id_localidad)
                if (param.id_localidad.Length > 0)
                {
                    if (cmd_str.Length > 0) cmd_str += " AND ";

                    if(param.id_localidad.Length > 1)  cmd_str += "(";
                    for (int i = 0, max = param.id_localidad.Length, min = max - 1; i < max; i++)
                    {
                        cmd_str += "Casa.id_localidad=" + param.id_localidad[i].ToString();
                        if (i < min) cmd_str += " OR ";
                    }
                    if (param.id_localidad.Length > 1)  cmd_str += ")";
                }

            #endregion

            #endregion

            #region Habitaciones

            #region Habitaciones_Min

            // Bounds are inclusive: habitaciones_min 2 yields Casa.dormitorios>=2, which keeps
            // houses with exactly two.
            if (param.habitaciones_min != porDefecto.habitaciones_min)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.dormitorios>=" + param.habitaciones_min.ToString();
            }
            
            #endregion

            #region Habitaciones_Max

            // Min and max are added independently; with min 3 and max 2 both tests apply and no
            // house matches.
            if (param.habitaciones_max != porDefecto.habitaciones_max)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.dormitorios<=" + param.habitaciones_max.ToString();
            }
            
            #endregion

            #endregion

            #region Baños

            // Baños bounds use the same inclusive, independent min and max tests on Casa.bannos.
            if (param.bannos_min != porDefecto.bannos_min)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.bannos>=" + param.bannos_min.ToString();
            }


            if (param.bannos_max != porDefecto.bannos_max)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.bannos<=" + param.bannos_max.ToString();
            }

            #endregion

            #region Mostrar
            // Hidden houses are left out unless mostrar_ocultas is set.
            if (!param.mostrar_ocultas)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";
                cmd_str += "Casa.mostrar==1";
            }

            // Unless mostrar_vencidas is set, keeps houses whose fecha_vencimiento is after today.
            // Today is formatted by Utils.ConvertDateTimeToDateBD and quoted, so the comparison is
            // against that text.
            if (!param.mostrar_vencidas)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";
                cmd_str += "Casa.fecha_vencimiento>'" + Utils.ConvertDateTimeToDateBD(DateTime.Today) +
                            "'";
            }

            
            #endregion

            #region Solo Visita Virtual
            // Adds a filter only when set; false keeps houses with and without a visita virtual
            // alike.
            if (param.solo_visita_virtual)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";
                cmd_str += "Casa.visita_virtual=1";
            }
            #endregion

            #region  Extras
            // Each id is matched in Casa.extras with LIKE between commas. Id 3 gives '%,3,%',
            // which matches a stored ',1,3,7,' but not '1,3' or ',13,'. The ids are ORed, so a
            // house with any one chosen extra passes.
            if (param.id_extras != porDefecto.id_extras)
            {
                if (param.id_extras.Length > 0)
                {
                    if (cmd_str.Length > 0) cmd_str += " AND ";

                    if (param.id_extras.Length > 1) cmd_str += "(";
                    for (int i = 0, max = param.id_extras.Length, min = max - 1; i < max; i++)
                    {
                        cmd_str += "Casa.extras LIKE '%," + param.id_extras[i].ToString() + ",%'";
                        if (i < min) cmd_str += " OR ";
                    }
                    if (param.id_extras.Length > 1) cmd_str += ")";
                }
            }
            #endregion

            #region Tipo de Cocina
            // Cocina, estado, tipo de casa and construcción criteria reuse the OR-group pattern,
            // so each adds at most one AND term.
            if (param.id_tipoCocina != porDefecto.id_tipoCocina)
            {
                if (param.id_tipoCocina.Length > 0)
                {
                    if (cmd_str.Length > 0) cmd_str += " AND ";

                    if (param.id_tipoCocina.Length > 1) cmd_str += "(";
                    for (int i = 0, max = param.id_tipoCocina.Length, min = max - 1; i < max; i++)
                    {
                        cmd_str += "Casa.id_tipo_cocina=" + param.id_tipoCocina[i].ToString();
                        if (i < min) cmd_str += " OR ";
                    }
                    if (param.id_tipoCocina.Length > 1) cmd_str += ")";
                }
            }
            #endregion

            #region Estado de la Casa
            // Estado ids are ORed, so any listed estado qualifies.
            if (param.id_estadoCasa != porDefecto.id_estadoCasa)
            {
                if (param.id_estadoCasa.Length > 0)
                {
                    if (cmd_str.Length > 0) cmd_str += " AND ";

                    
                    if (param.id_estadoCasa.Length > 1) cmd_str += "(";
                    for (int i = 0, max = param.id_estadoCasa.Length, min = max - 1; i < max; i++)
                    {
                        cmd_str += "Casa.id_estado_casa=" + param.id_estadoCasa[i].ToString();
                        if (i < min) cmd_str += " OR ";
                    }
                    if (param.id_estadoCasa.Length > 1) cmd_str += ")";
                }
            }
            #endregion

            #region Tipo de la Casa
            // A single id gives a bare equality without parentheses, as in the location groups.
            if (param.id_tipoCasa != porDefecto.id_tipoCasa)
            {
                if (param.id_tipoCasa.Length > 0)
                {
                    if (cmd_str.Length > 0) cmd_str += " AND ";

                    if (param.id_tipoCasa.Length > 1) cmd_str += "(";
                    for (int i = 0, max = param.id_tipoCasa.Length, min = max - 1; i < max; i++)
                    {
                        cmd_str += "Casa.id_tipo_casa=" + param.id_tipoCasa[i].ToString();
                        if (i < min) cmd_str += " OR ";
                    }
                    if (param.id_tipoCasa.Length > 1) cmd_str += ")";
                }
            }
            #endregion

            #region Superficie

            #region Superficie_min

            // superficie bounds are written with double.ToString, so the number text follows the
            // current culture's format.
            if (param.superficie_min != porDefecto.superficie_min)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.superficie>=" + param.superficie_min.ToString();
            }
            
            #endregion

            #region Superficie_max

            // Inclusive upper bound on Casa.superficie, independent of the minimum.
            if (param.superficie_max != porDefecto.superficie_max)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.superficie<=" + param.superficie_max.ToString();
            }
            
            #endregion

            #endregion

            #region Tipo de Construcción
            // Construcción ids form one more OR group ANDed with the rest.
            if (param.id_tipoConstruccion != porDefecto.id_tipoConstruccion)
            {
                if (param.id_tipoConstruccion.Length > 0)
                {
                    if (cmd_str.Length > 0) cmd_str += " AND ";

                    if (param.id_tipoConstruccion.Length > 1) cmd_str += "(";
                    for (int i = 0, max = param.id_tipoConstruccion.Length, min = max - 1; i < max; i++)
                    {
                        cmd_str += "Casa.id_tipo_construccion=" + param.id_tipoConstruccion[i].ToString();
                        if (i < min) cmd_str += " OR ";
                    }
                    if (param.id_tipoConstruccion.Length > 1) cmd_str += ")";
                }
            }
            #endregion

            #region Piso/Planta

            #region Piso

            // Piso takes optional inclusive bounds: piso_min 1 with piso_max 3 gives Casa.piso>=1
            // AND Casa.piso<=3.
            if (param.piso_min != porDefecto.piso_min)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.piso>=" + param.piso_min.ToString();
            }

            if (param.piso_max != porDefecto.piso_max)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.piso<=" + param.piso_max.ToString();
            }

            #endregion

            #region Planta

            // Plantas bounds test Casa.plantas the same way.
            if (param.plantas_min != porDefecto.plantas_min)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.plantas>=" + param.plantas_min.ToString();
            }

            if (param.plantas_max != porDefecto.plantas_max)
            {
                if (cmd_str.Length > 0) cmd_str += " AND ";

                cmd_str += "Casa.plantas<=" + param.plantas_max.ToString();
            }
            #endregion

            #endregion

            // The fragment has no leading WHERE and is empty when no criterion applied, so the
            // caller must handle both cases when embedding it.
            return cmd_str;
        }
        #endregion
    }
}
