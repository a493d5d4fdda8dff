/*
 * Reads, stores and tidies house photos in the foto table. Every reader maps rows to FotoDTO the
 * same way and loads the image column only when asked for it as an image brush or as raw bytes.
 * Text values put into SQL pass through EscapeSql, while image bytes go to insertBinary apart from
 * the SQL text. DescribeFotoChanges returns an UPDATE statement built from two versions of one
 * photo instead of running it.
 */
using System;
using System.Collections.Generic;
using SolraRix.Model.DTO;
using System.Data;

namespace SolraRix.Model.Managers
{
    public class FotosManager : Manager
    {
        #region Constructor
        public FotosManager()
        {

        }
        #endregion

		#region Select

		public FotoDTO[] GetData(CasaDTO casa, bool load_as_ImagesBrush, bool load_as_Raw)
		{
			return GetData(casa, load_as_ImagesBrush, load_as_Raw, Master_Manager.DataBase);
		}

		/// <summary>
		/// Photos of one house from the given database, ordered by descripcion then nombre. Column
		/// 5 is selected only when a load flag is set and read only then. A descripcion or nombre
		/// that is not a string, such as NULL, becomes empty, and any nonzero portada marks a
		/// cover. With both flags set, foto and foto_raw come from the same column value.
		/// </summary>
		public FotoDTO[] GetData(CasaDTO casa, bool load_as_ImagesBrush, bool load_as_Raw, DataBase db)
        {
			string query = 
				"SELECT id, id_casa, descripcion, portada, nombre " + (load_as_ImagesBrush || load_as_Raw ? " , foto " : string.Empty) +
				"FROM foto WHERE id_casa = " + casa.id.ToString() + " ORDER BY descripcion, nombre";
            DataRowCollection y = db.LoadData(query).Rows;
			FotoDTO[] r = new FotoDTO[y.Count];
            int i = 0;
            foreach (DataRow row in y)
			{
				r[i] = new FotoDTO();
				r[i].id = (long)row.ItemArray[0];
				r[i].id_casa = (long)row.ItemArray[1];
				r[i].descripcion = row.ItemArray[2] is string ? (string)row.ItemArray[2] : string.Empty;
				r[i].portada = (long)row.ItemArray[3] == 0 ? false : true;
				r[i].nombre = row.ItemArray[4] is string ? (string)row.ItemArray[4] : string.Empty;
				r[i].foto = load_as_ImagesBrush ? Utils.fromBytesToImageBrush((byte[])row.ItemArray[5]) : null;
				r[i].foto_raw = load_as_Raw ? (byte[])row.ItemArray[5] : null;
                i++;
			}			
			return r;
		}

        /// <summary>
        /// Same mapping over every photo of every house, from DataBase.
        /// </summary>
        public FotoDTO[] GetData(bool load_as_ImagesBrush, bool load_as_Raw)
        {
            string query = "SELECT id, id_casa, descripcion, portada, nombre " + (load_as_ImagesBrush || load_as_Raw ? " , foto " : string.Empty) +
                "FROM foto ORDER BY descripcion, nombre";
            DataRowCollection y = Master_Manager.DataBase.LoadData(query).Rows;
            FotoDTO[] r = new FotoDTO[y.Count];
            int i = 0;
            foreach (DataRow row in y)
            {
                r[i] = new FotoDTO();
                r[i].id = (long)row.ItemArray[0];
                r[i].id_casa = (long)row.ItemArray[1];
                r[i].descripcion = row.ItemArray[2] is string ? (string)row.ItemArray[2] : string.Empty;
                r[i].portada = (long)row.ItemArray[3] == 0 ? false : true;
                r[i].nombre = row.ItemArray[4] is string ? (string)row.ItemArray[4] : string.Empty;
                r[i].foto = load_as_ImagesBrush ? Utils.fromBytesToImageBrush((byte[])row.ItemArray[5]) : null;
                r[i].foto_raw = load_as_Raw ? (byte[])row.ItemArray[5] : null;
                i++;
            }
            return r;
        }

		/// <summary>
		/// One photo by its id, or null when none matches.
		/// </summary>
		public FotoDTO GetData(long id_foto, bool load_as_ImagesBrush, bool load_as_Raw)
		{
			string query =
				"SELECT id, id_casa, descripcion, portada, nombre " + (load_as_ImagesBrush || load_as_Raw ? " , foto " : string.Empty) +
				"FROM foto WHERE id = " + id_foto.ToString() + " LIMIT 1";
            DataRowCollection y = Master_Manager.DataBase.LoadData(query).Rows;
			if (y.Count == 0)
				return null;
				
			FotoDTO r = new FotoDTO();
			r.id = (long)y[0].ItemArray[0];
			r.id_casa = (long)y[0].ItemArray[1];
			r.descripcion = y[0].ItemArray[2] is string ? (string)y[0].ItemArray[2] : string.Empty;
			r.portada = (long)y[0].ItemArray[3] == 0 ? false : true;
			r.nombre = y[0].ItemArray[4] is string ? (string)y[0].ItemArray[4] : string.Empty;
			r.foto = load_as_ImagesBrush ? Utils.fromBytesToImageBrush((byte[])y[0].ItemArray[5]) : null;
			r.foto_raw = load_as_Raw ? (byte[])y[0].ItemArray[5] : null;
			return r;
		}

		/// <summary>
		/// First photo of a house, only among covers when portada is true, or null. There is no
		/// ORDER BY, so which row LIMIT 1 picks is up to the database.
		/// </summary>
		public FotoDTO GetData(long id_casa, bool portada, bool load_as_ImagesBrush, bool load_as_Raw)
		{
			string query =
				"SELECT id, id_casa, descripcion, portada, nombre " + (load_as_ImagesBrush || load_as_Raw ? " , foto " : string.Empty) +
				"FROM foto WHERE id_casa = " + id_casa.ToString() + (portada ? " AND portada = 1" : string.Empty) + " LIMIT 1";
            DataRowCollection y = Master_Manager.DataBase.LoadData(query).Rows;
			if (y.Count == 0)
				return null;
				
			FotoDTO r = new FotoDTO();
			r.id = (long)y[0].ItemArray[0];
			r.id_casa = (long)y[0].ItemArray[1];
			r.descripcion = y[0].ItemArray[2] is string ? (string)y[0].ItemArray[2] : string.Empty;
			r.portada = (long)y[0].ItemArray[3] == 0 ? false : true;
			r.nombre = y[0].ItemArray[4] is string ? (string)y[0].ItemArray[4] : string.Empty;
			r.foto = load_as_ImagesBrush ? Utils.fromBytesToImageBrush((byte[])y[0].ItemArray[5]) : null;
			r.foto_raw = load_as_Raw ? (byte[])y[0].ItemArray[5] : null;
			return r;
		}
		#endregion

		#region Insert

		public void SetData(FotoDTO f)
		{
			SaveFotoToDatabase(f, Master_Manager.DataBase);
		}

		/// <summary>
		/// Refuses a photo whose id_casa is 0. Text fields are embedded with quotes doubled,
		/// foto_raw is bound to the ? placeholder by insertBinary, and id is not written, so the
		/// database assigns it.
		/// </summary>
		internal static void SaveFotoToDatabase(FotoDTO f, DataBase db)
		{
			if (f.id_casa == 0) 
				throw new ArgumentException("La Foto no puede ser guardada en la BD si no esta asociada a una casa");

			db.insertBinary("INSERT INTO foto (id_casa , descripcion , portada , nombre , foto ) VALUES ( " + f.id_casa + " , '" + EscapeSql(f.descripcion) + "' , " + (f.portada ? "1" : "0") + " , '" + EscapeSql(f.nombre) + "' , ? )", f.foto_raw);
		}
		#endregion

		#region Otros

		/// <summary>
		/// Per house, removes surplus non-cover photos that repeat a name; a house without a cover
		/// only loses photos with an empty image. Column 0 holds all names joined by commas, column
		/// 1 the house id and column 3 the cover's name.
		/// </summary>
		internal void RemoveFotoNameFromCasaList()
		{
			DataRowCollection d = Master_Manager.DataBase.LoadData("SELECT GROUP_CONCAT(nombre), id_casa, id_casa, MAX(CASE WHEN portada = 1 THEN nombre END) FROM foto GROUP BY id_casa").Rows;

			foreach (DataRow row in d)
				{
					string fotos = row.ItemArray[0] is string ? (string)row.ItemArray[0] : string.Empty;
					if (fotos == string.Empty)
						continue;
					long id_cas = (long)row.ItemArray[1];
					string portada = row.ItemArray[3] is string ? (string)row.ItemArray[3] : string.Empty;

					if (portada == string.Empty)
					{
						Master_Manager.DataBase.set_Query("DELETE FROM foto WHERE id_casa = " + id_cas.ToString() + " AND LENGTH(foto) = 0");
						continue;
					}
					// List.Remove drops only the first match, so a single occurrence of the cover
					// name leaves the list.
					var l = new List<string>(fotos.Split(','));
					l.Remove(portada);

					if (l.Count == 0)
						fotos = string.Empty;
					else
					{
						fotos = "'" + EscapeSql(l[0]) + "'";
						for (int o = 1; o < l.Count; o++)
							fotos += ",'" + EscapeSql(l[o]) + "'";
					}
						// Keeps, for each listed name, the non-cover row with the lowest _rowid_
						// and deletes the house's other non-cover rows. Rows 1 a, 2 a and cover 3
						// b give names a,a,b and list a,a; row 1 stays, row 2 is deleted, row 3 is
						// a cover and untouched.
						Master_Manager.DataBase.set_Query("DELETE FROM foto WHERE portada = 0 AND _rowid_ NOT IN (SELECT MIN(_rowid_) FROM foto WHERE portada = 0 AND id_casa = " + id_cas.ToString() + " AND nombre IN (" + fotos + ") GROUP BY nombre) AND id_casa = " + id_cas.ToString());
				}
		}

		internal void ResetFotoTable()
		{
				Master_Manager.DataBase.set_Query("DELETE FROM foto");
		}

		/// <summary>
		/// True if a photo of any house has this name.
		/// </summary>
		internal bool ExistsWithName(string nombre)
		{
			#region Validaciones
			DataRowCollection x = Master_Manager.DataBase.LoadData("SELECT id FROM foto WHERE nombre = '" + EscapeSql(nombre) + "'").Rows;
			#endregion
			return x.Count != 0;
		}

		/// <summary>
		/// True if this house already has a photo with this name.
		/// </summary>
		internal bool ExistsWithNameForCasa(string nombre, long id_casa)
		{
            #region Validaciones
            DataRowCollection x = Master_Manager.DataBase.LoadData("SELECT id FROM foto WHERE id_casa = " + id_casa.ToString() + " AND nombre = '" + EscapeSql(nombre) + "'").Rows;
            #endregion
            return x.Count != 0;
		}

		/// <summary>
		/// null becomes an empty string and each single quote is doubled, so it's becomes it''s.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? string.Empty : value.Replace("'", "''");
		}

		#endregion

		#region Duplicar

		/// <summary>
		/// Returns an UPDATE that writes f1's descripcion and portada where they differ from f2,
		/// matched by house and name, or an empty string if neither differs. Both photos must share
		/// id_casa and nombre, else ArgumentException is thrown. When only portada differs and
		/// f1.portada is true, the pieces added are the SET part with portada=1 and the WHERE part
		/// for f1's id_casa and nombre.
		/// </summary>
		internal static string DescribeFotoChanges(FotoDTO f1, FotoDTO f2)
		{
			if(f1.id_casa != f2.id_casa || f1.nombre != f2.nombre)
				throw new ArgumentException();

			Concatenater c = new Concatenater();
			bool modified = false;

			c.Add("UPDATE foto SET ");
			if(f1.descripcion != f2.descripcion)
			{
				if(modified)
					c.Add(",");
				c.Add("descripcion='" + EscapeSql(f1.descripcion) + "'");
				modified = true;
			}

			if(f1.portada != f2.portada)
			{
				if(modified)
					c.Add(",");
				c.Add("portada=" + (f1.portada ? "1" : "0"));
				modified = true;
			}

			if (modified)
				c.Add(" WHERE (id_casa = " + f1.id_casa + " AND nombre='" + EscapeSql(f1.nombre) + "');");

			return modified ? c.Concatenate() : string.Empty;
		}
		#endregion
    }
}
