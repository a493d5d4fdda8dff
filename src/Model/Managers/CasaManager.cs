/*
 * Maps house rows from Master_Manager.DataBase into CasaDTO objects, and writes arrays of them
 * back. GetData and HasImages build a query from resource strings, run it through LoadData and
 * read the returned rows. GetData hands each row to ReadCasaDto. loadData works the other way: it
 * first calls PrepareCasas to delete the stored rows for the given ids in batches. It then turns
 * every DTO into one text fragment, joins the fragments with a Concatenater and sends the result
 * in a single set_Query call. ReadCasaDto and loadData rely on the same fixed field order and the
 * same id-list shape.
 */
using System;
using System.Data;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers {
    public class CasaManager : Manager {
        public CasaManager() {
        }

        /// <summary>
        /// Reads columns strictly by position, so the row must have 34 columns in exactly this
        /// order. Columns that may hold DBNull are checked with is and given a fallback: 0.0 for
        /// numbers, string.Empty for text, NaN for coordinates and DateTime.MinValue for dates. All
        /// other columns are unboxed directly, and unboxing needs the exact boxed type. So columns
        /// 17 to 19, 27 and 31 must arrive as int and the other ids and flags as long, or an
        /// InvalidCastException is thrown.
        /// </summary>
        internal static CasaDTO ReadCasaDto(DataRow a) {
            CasaDTO casaDTO = new CasaDTO();
            casaDTO.id = (long)a.ItemArray[0];
            casaDTO.id_provincia = (long)a.ItemArray[1];
            casaDTO.id_municipio = (long)a.ItemArray[2];
            casaDTO.id_localidad = (long)a.ItemArray[3];
            casaDTO.id_contacto = (long)a.ItemArray[4];
            casaDTO.dormitorios = a.ItemArray[5] is double ? (double)a.ItemArray[5] : 0.0;
            // Convert.ToInt32 throws OverflowException if the stored long is outside the int
            // range.
            casaDTO.bannos = Convert.ToInt32((long)a.ItemArray[6]);
            // A flag is true only for the value 1; any other number, such as 2, reads as false.
            casaDTO.fotos = (long)a.ItemArray[7] == 1L;
            casaDTO.fotos_server = a.ItemArray[8] is string ? (string)a.ItemArray[8] : string.Empty;
            casaDTO.descripcion = a.ItemArray[9] is string ? (string)a.ItemArray[9] : string.Empty;
            casaDTO.latituded = a.ItemArray[10] is double ? (double)a.ItemArray[10] : double.NaN;
            casaDTO.longituded = a.ItemArray[11] is double ? (double)a.ItemArray[11] : double.NaN;
            casaDTO.fecha_ingreso = a.ItemArray[12] is DateTime ? (DateTime)a.ItemArray[12] : DateTime.MinValue;
            casaDTO.fecha_vencimiento = a.ItemArray[13] is DateTime ? (DateTime)a.ItemArray[13] : DateTime.MinValue;
            casaDTO.mostrar = (long)a.ItemArray[14] == 1L;
            casaDTO.visita_virtual = (long)a.ItemArray[15] == 1L;
            casaDTO.visita_virtual_server = a.ItemArray[16] is string ? (string)a.ItemArray[16] : string.Empty;
            casaDTO.permuta = (int)a.ItemArray[17] == 1;
            casaDTO.vende = (int)a.ItemArray[18] == 1;
            casaDTO.renta = (int)a.ItemArray[19] == 1;
            // A value that is not a string, such as DBNull, leaves strArray1 null and ends up as
            // an empty array below.
            string[] strArray1 = !(a.ItemArray[20] is string) ? (string[])null : ((string)a.ItemArray[20]).Split(new char[1] { ','});
            // Fewer than three pieces means no id sits between the outer commas; for example ","
            // splits into two empty pieces.
            if (strArray1 == null || strArray1.Length < 3)
                casaDTO.id_extras = (long[])null;
            else {
                // The first and last split pieces are dropped because the stored text starts and
                // ends with a comma. For ",3,7," the split gives four pieces, so the array has
                // length 2 and the loop reads pieces 1 and 2, giving {3, 7}.
                casaDTO.id_extras = new long[strArray1.Length - 2];
                int index1 = 0;
                int index2 = 1;
                for (int index3 = strArray1.Length - 1; index2 < index3; ++index2) {
                    casaDTO.id_extras[index1] = long.Parse(strArray1[index2]);
                    ++index1;
                }
            }
            // loadData reads id_extras.Length without a null check, so null is replaced here with
            // an empty array.
            if (casaDTO.id_extras == null)
                casaDTO.id_extras = new long[0];
            casaDTO.plantas = Convert.ToInt32((long)a.ItemArray[21]);
            casaDTO.id_tipo_cocina = (long)a.ItemArray[22];
            casaDTO.id_estado_casa = (long)a.ItemArray[23];
            casaDTO.id_tipo_casa = (long)a.ItemArray[24];
            casaDTO.superficie = a.ItemArray[25] is double ? (double)a.ItemArray[25] : 0.0;
            casaDTO.id_tipo_construccion = (long)a.ItemArray[26];
            casaDTO.piso = (int)a.ItemArray[27];
            casaDTO.priorizado = (long)a.ItemArray[28] == 1L;
            casaDTO.fecha_modificado = a.ItemArray[29] is DateTime ? (DateTime)a.ItemArray[29] : DateTime.MinValue;
            casaDTO.nombre = a.ItemArray[30] is string ? (string)a.ItemArray[30] : string.Empty;
            casaDTO.gratis = (int)a.ItemArray[31] == 1;
            // Same parsing and empty-array fallback as for id_extras, applied to column 32.
            string[] strArray2 = !(a.ItemArray[32] is string) ? (string[])null : ((string)a.ItemArray[32]).Split(new char[1] { ','});
            if (strArray2 == null || strArray2.Length < 3) {
                casaDTO.id_acciones_asociadas = (long[])null;
            } else {
                casaDTO.id_acciones_asociadas = new long[strArray2.Length - 2];
                int index1 = 0;
                int index2 = 1;
                for (int index3 = strArray2.Length - 1; index2 < index3; ++index2) {
                    casaDTO.id_acciones_asociadas[index1] = long.Parse(strArray2[index2]);
                    ++index1;
                }
            }
            if (casaDTO.id_acciones_asociadas == null)
                casaDTO.id_acciones_asociadas = new long[0];
            casaDTO.direccion = a.ItemArray[33] is string ? (string)a.ItemArray[33] : string.Empty;
            return casaDTO;
        }

        /// <summary>
        /// Only dto.id is used; every other field is ignored.
        /// </summary>
        public CasaDTO[] GetData(CasaDTO dto) {
            return GetData(dto.id);
        }

        public CasaDTO[] GetData(long id) {
            string query = StringResources.GetString(-114112430);
            CasaDTO casaDTO1 = new CasaDTO();
            // The id of a fresh CasaDTO works as a "no filter" value: passing it leaves the query
            // unchanged and returns every row. Any other id is appended to the query after an
            // extra fragment.
            if (id != casaDTO1.id)
                query = query + StringResources.GetString(-114110762) + id;
            DataRowCollection rows =  Master_Manager.DataBase.LoadData(query + StringResources.GetString(-114099913)).Rows;
            // The result has one element per returned row, so a query with no matches gives an
            // empty array, not null.
            CasaDTO[] casaDTOArray = new CasaDTO[rows.Count];
            int num = 0;
            foreach (DataRow dataRow in rows) {
                casaDTOArray[num] = ReadCasaDto(dataRow);
                ++num;
            }
            return casaDTOArray;
        }

        public bool HasImages(long id) {
            // Reads only the first column of the first row; the value 1 means true.
            DataRowCollection rows = Master_Manager.DataBase.LoadData(StringResources.GetString(-114110745) + id + StringResources.GetString(-114099913)).Rows;
            // An id with no row raises a plain Exception whose message includes the id, instead of
            // returning false.
            if (rows.Count == 0)
                throw new Exception(StringResources.GetString(-114110945) + id + StringResources.GetString(-114110938));
            return (long)rows[0].ItemArray[0] == 1L;
        }

        /// <summary>
        /// DateTime.MinValue, the fallback ReadCasaDto uses for a missing date, is written as the
        /// same resource string loadData uses for a NaN coordinate. Otherwise year, month and day
        /// fill the format string, and a month or day below 10 gets the same prefix string that
        /// stands for a false flag. For 5 March both 3 and 5 get the prefix, while 11 November is
        /// written unchanged. Only year, month and day are passed, so the time of day never
        /// appears.
        /// </summary>
        internal static string FormatDate(DateTime fecha) {
            return fecha == DateTime.MinValue ? StringResources.GetString(-114098818) : string.Format(StringResources.GetString(-114110900), fecha.Year, fecha.Month < 10 ? StringResources.GetString(-114107410) + fecha.Month : fecha.Month.ToString(), fecha.Day < 10 ? StringResources.GetString(-114107410) + fecha.Day : fecha.Day.ToString());
        }

        /// <summary>
        /// An empty array returns before PrepareCasas, so nothing is deleted or written. For a
        /// non-empty array, the stored rows for these ids are removed before the new text is built
        /// and sent.
        /// </summary>
        internal void loadData(CasaDTO[] dto) {
            if (dto.Length == 0)
                return;
            PrepareCasas(dto);
            Concatenater concatenater = new Concatenater();
            string str1 = string.Empty;
            // Each id is followed by the separator and one more separator starts the list, so two
            // ids give three separators. An empty list writes nothing at all.
            if (dto[0].id_extras.Length != 0) {
                str1 = StringResources.GetString(-114106226);
                for (int index = 0; index < dto[0].id_extras.Length; ++index)
                    str1 = str1 + (object)dto[0].id_extras[index] + StringResources.GetString(-114106226);
            }
            string str2 = string.Empty;
            if (dto[0].id_acciones_asociadas.Length != 0) {
                str2 = StringResources.GetString(-114106226);
                for (int index = 0; index < dto[0].id_acciones_asociadas.Length; ++index)
                    str2 = str2 + (object)dto[0].id_acciones_asociadas[index] + StringResources.GetString(-114106226);
            }
            // The first row opens with a different fragment from the later rows in the loop below,
            // and every row ends with the same closing fragment. Doubles use InvariantCulture so
            // the decimal separator does not depend on the machine's locale. Booleans become one
            // of two fixed strings, NaN coordinates become the same string as a missing date, and
            // text fields are inserted as they are. The field order follows the column order
            // ReadCasaDto reads.
            concatenater.Add(StringResources.GetString(-114110896) + (object)dto[0].id + StringResources.GetString(-114106226) + (object)dto[0].id_provincia + StringResources.GetString(-114106226) + (object)dto[0].id_municipio + StringResources.GetString(-114106226) + (object)dto[0].id_localidad + StringResources.GetString(-114106226) + (object)dto[0].id_contacto + StringResources.GetString(-114106226) + dto[0].dormitorios.ToString(System.Globalization.CultureInfo.InvariantCulture) + StringResources.GetString(-114106226) + (object)dto[0].bannos + StringResources.GetString(-114106226) + (dto[0].fotos ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114105987) + dto[0].fotos_server + StringResources.GetString(-114107394) + dto[0].descripcion + StringResources.GetString(-114107435) + (double.IsNaN(dto[0].latituded) ? StringResources.GetString(-114098818) : dto[0].latituded.ToString(System.Globalization.CultureInfo.InvariantCulture)) + StringResources.GetString(-114106226) + (double.IsNaN(dto[0].longituded) ? StringResources.GetString(-114098818) : dto[0].longituded.ToString(System.Globalization.CultureInfo.InvariantCulture)) + StringResources.GetString(-114106226) + FormatDate(dto[0].fecha_ingreso) + StringResources.GetString(-114106226) + FormatDate(dto[0].fecha_vencimiento) + StringResources.GetString(-114106226) + (dto[0].mostrar ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114106226) + (dto[0].visita_virtual ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114105987) + dto[0].visita_virtual_server + StringResources.GetString(-114107435) + (dto[0].permuta ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114106226) + (dto[0].vende ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114106226) + (dto[0].renta ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114105987) + str1 + StringResources.GetString(-114107435) + (object)dto[0].plantas + StringResources.GetString(-114106226) + (object)dto[0].id_tipo_cocina + StringResources.GetString(-114106226) + (object)dto[0].id_estado_casa + StringResources.GetString(-114106226) + (object)dto[0].id_tipo_casa + StringResources.GetString(-114106226) + dto[0].superficie.ToString(System.Globalization.CultureInfo.InvariantCulture) + StringResources.GetString(-114106226) + (object)dto[0].id_tipo_construccion + StringResources.GetString(-114106226) + (object)dto[0].piso + StringResources.GetString(-114106226) + (dto[0].priorizado ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114106226) + FormatDate(dto[0].fecha_modificado) + StringResources.GetString(-114105987) + dto[0].nombre + StringResources.GetString(-114107435) + (dto[0].gratis ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114105987) + str2 + StringResources.GetString(-114107394) + dto[0].direccion + StringResources.GetString(-114111481));
            // Later rows rebuild str1 and str2 each time and reset them to empty for an empty
            // list, so ids from the previous DTO don't carry over.
            for (int index1 = 1; index1 < dto.Length; ++index1) {
                if (dto[index1].id_extras.Length != 0) {
                    str1 = StringResources.GetString(-114106226);
                    for (int index2 = 0; index2 < dto[index1].id_extras.Length; ++index2)
                        str1 = str1 + (object)dto[index1].id_extras[index2] + StringResources.GetString(-114106226);
                } else
                    str1 = string.Empty;
                if (dto[index1].id_acciones_asociadas.Length != 0) {
                    str2 = StringResources.GetString(-114106226);
                    for (int index2 = 0; index2 < dto[index1].id_acciones_asociadas.Length; ++index2)
                        str2 = str2 + (object)dto[index1].id_acciones_asociadas[index2] + StringResources.GetString(-114106226);
                } else
                    str2 = string.Empty;
                concatenater.Add(StringResources.GetString(-114111472) + (object)dto[index1].id + StringResources.GetString(-114106226) + (object)dto[index1].id_provincia + StringResources.GetString(-114106226) + (object)dto[index1].id_municipio + StringResources.GetString(-114106226) + (object)dto[index1].id_localidad + StringResources.GetString(-114106226) + (object)dto[index1].id_contacto + StringResources.GetString(-114106226) + dto[index1].dormitorios.ToString(System.Globalization.CultureInfo.InvariantCulture) + StringResources.GetString(-114106226) + (object)dto[index1].bannos + StringResources.GetString(-114106226) + (dto[index1].fotos ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114105987) + dto[index1].fotos_server + StringResources.GetString(-114107394) + dto[index1].descripcion + StringResources.GetString(-114107435) + (double.IsNaN(dto[index1].latituded) ? StringResources.GetString(-114098818) : dto[index1].latituded.ToString(System.Globalization.CultureInfo.InvariantCulture)) + StringResources.GetString(-114106226) + (double.IsNaN(dto[index1].longituded) ? StringResources.GetString(-114098818) : dto[index1].longituded.ToString(System.Globalization.CultureInfo.InvariantCulture)) + StringResources.GetString(-114106226) + FormatDate(dto[index1].fecha_ingreso) + StringResources.GetString(-114106226) + FormatDate(dto[index1].fecha_vencimiento) + StringResources.GetString(-114106226) + (dto[index1].mostrar ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114106226) + (dto[index1].visita_virtual ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114105987) + dto[index1].visita_virtual_server + StringResources.GetString(-114107435) + (dto[index1].permuta ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114106226) + (dto[index1].vende ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114106226) + (dto[index1].renta ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114105987) + str1 + StringResources.GetString(-114107435) + (object)dto[index1].plantas + StringResources.GetString(-114106226) + (object)dto[index1].id_tipo_cocina + StringResources.GetString(-114106226) + (object)dto[index1].id_estado_casa + StringResources.GetString(-114106226) + (object)dto[index1].id_tipo_casa + StringResources.GetString(-114106226) + dto[index1].superficie.ToString(System.Globalization.CultureInfo.InvariantCulture) + StringResources.GetString(-114106226) + (object)dto[index1].id_tipo_construccion + StringResources.GetString(-114106226) + (object)dto[index1].piso + StringResources.GetString(-114106226) + (dto[index1].priorizado ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114106226) + FormatDate(dto[index1].fecha_modificado) + StringResources.GetString(-114105987) + dto[index1].nombre + StringResources.GetString(-114107435) + (dto[index1].gratis ? StringResources.GetString(-114107418) : StringResources.GetString(-114107410)) + StringResources.GetString(-114105987) + str2 + StringResources.GetString(-114107394) + dto[index1].direccion + StringResources.GetString(-114111481));
            }
            // The closing fragment is the same one GetData and HasImages append, and the whole
            // batch reaches the database in one set_Query call.
            concatenater.Add(StringResources.GetString(-114099913));
            Master_Manager.DataBase.set_Query(concatenater.Concatenate());
        }

        /// <summary>
        /// Passes the whole array and one fixed resource string to IdBatchDeleter, which deletes by
        /// id in batches.
        /// </summary>
        internal void PrepareCasas(CasaDTO[] a) {
            IdBatchDeleter.DeleteByIdInBatches(a, StringResources.GetString(-114111446));
        }

        /// <summary>
        /// Runs one fixed query with no parameters against the same database.
        /// </summary>
        internal void DeleteData() {
            Master_Manager.DataBase.set_Query(StringResources.GetString(-114111450));
        }
    }
}
