/*
 * Keeps the favorito table, one row per house with venta, renta and permuta flags, in step across
 * two databases, Master_Manager.DataBase and Master_Manager.DataBaseFav, and keeps the current
 * month's balance counters in step with it. Reads come from DataBase, except
 * LoadAllFromFavoriteDatabase, which reads DataBaseFav; every favorito and balance write goes to
 * both. The Update overloads read the existing row with Get_Data(long), write through Insert or
 * Quitar, then adjust balance. Insert turns the venta flag off unless the house has an active
 * sale. CleanTable deletes empty rows from several tables and rebuilds favorito in both databases
 * from DataBase's copy.
 */
using System;
using SolraRix.Model.DTO;
using System.Data;

namespace SolraRix.Model.Managers
{
	public class FavoritoManager : Manager
	{
		#region Constructor
		public FavoritoManager()
		{

		}
        #endregion

		#region Select

		/// <summary>
		/// Returns the favorito row of one house. With no row it returns a fresh FavoritoDTO with
		/// id 0 and all flags false, and the Update overloads and Insert read id == 0 as "no row
		/// yet". Column 0 is read as the row id and columns 1 to 3 as the flags, where only the
		/// value 1 counts as true. The (long) unboxing throws if a column holds another type.
		/// </summary>
		public FavoritoDTO Get_Data(long id_casa)
		{
			#region Conteo
			string query = "SELECT * FROM favorito WHERE  id_casa = " + id_casa.ToString() + " LIMIT 1";
            DataRowCollection y = Master_Manager.DataBase.LoadData(query).Rows;
			FavoritoDTO r = new FavoritoDTO();

			if (y == null || y.Count == 0)
				return r;
			r.id = (long)y[0].ItemArray[0];
			r.id_casa = id_casa;
			r.venta = ((long)y[0].ItemArray[1]) == 1 ? true : false;
			r.renta = ((long)y[0].ItemArray[2]) == 1 ? true : false;
			r.permuta = ((long)y[0].ItemArray[3]) == 1 ? true : false;

			#endregion
			return r;
		}

		/// <summary>
		/// Reads every favorito row from DataBase into an array of the same length; column 0 goes
		/// into id_casa, id stays 0, and any nonzero flag counts as true. CleanTable feeds this
		/// array back to Insert.
		/// </summary>
		public FavoritoDTO[] Get_Data()
		{
			#region Conteo
			string query = "SELECT * FROM favorito";
            DataRowCollection y = Master_Manager.DataBase.LoadData(query).Rows;
			FavoritoDTO[] r = new FavoritoDTO[y.Count];
			
			for (int i = 0; i < r.Length; i++)
			{
				r[i] = new FavoritoDTO();
				r[i].id_casa = (long)y[i].ItemArray[0];
				r[i].venta = ((long)y[i].ItemArray[1]) == 0 ? false : true;
				r[i].renta = ((long)y[i].ItemArray[2]) == 0 ? false : true;
				r[i].permuta = ((long)y[i].ItemArray[3]) == 0 ? false : true;
			}
			#endregion
			return r;
		}
		#endregion

		#region Select For PropagatedChanges

		/// <summary>
		/// Same mapping as Get_Data(), but over the copy held in DataBaseFav; static, so it needs
		/// no instance.
		/// </summary>
		internal static FavoritoDTO[] LoadAllFromFavoriteDatabase()
		{
			#region Conteo
			string query = "SELECT * FROM favorito";
			DataRowCollection y = Master_Manager.DataBaseFav.LoadData(query).Rows;
			FavoritoDTO[] r = new FavoritoDTO[y.Count];

			for (int i = 0; i < r.Length; i++)
			{
				r[i] = new FavoritoDTO();
				r[i].id_casa = (long)y[i].ItemArray[0];
				r[i].venta = ((long)y[i].ItemArray[1]) == 0 ? false : true;
				r[i].renta = ((long)y[i].ItemArray[2]) == 0 ? false : true;
				r[i].permuta = ((long)y[i].ItemArray[3]) == 0 ? false : true;
			}
			#endregion
			return r;
		}


		#endregion

		#region Validations

		/// <summary>
		/// True when the sale's house has a favorito row with venta = 1; renta and permuta are not
		/// looked at.
		/// </summary>
		public bool Get_Data(VentaDTO venta)
		{
			#region Conteo
            DataRowCollection y = Master_Manager.DataBase.LoadData("SELECT * FROM favorito WHERE  venta = 1 AND id_casa = " + venta.id_casa.ToString() + " LIMIT 1").Rows;
			bool r = y != null && y.Count != 0;
			#endregion
			return r;
		}

		/// <summary>
		/// True when the house has a favorito row with renta = 1.
		/// </summary>
		public bool Get_Data(RentaDTO renta)
		{
			#region Conteo
            DataRowCollection y = Master_Manager.DataBase.LoadData("SELECT * FROM favorito WHERE  renta = 1 AND id_casa = " + renta.id_casa.ToString() + " LIMIT 1").Rows;
			bool r = y != null && y.Count != 0;
			#endregion
			return r;
		}

		/// <summary>
		/// True when the house has a favorito row with permuta = 1.
		/// </summary>
		public bool Get_Data(PermutaDTO permuta)
		{
			#region Conteo
            DataRowCollection y = Master_Manager.DataBase.LoadData("SELECT * FROM favorito WHERE  permuta = 1 AND id_casa = " + permuta.id_casa.ToString() + " LIMIT 1").Rows;
			bool r = y != null && y.Count != 0;
			#endregion
			return r;
		}

        /// <summary>
        /// True when any house in accion.id_casas_string has a favorito row, whatever its flags.
        /// The string goes inside IN ( ) as it is, so it must already be a comma-separated id list
        /// such as 3,7,12.
        /// </summary>
        public bool Get_Data(AccionDTO accion)
        {
            #region Conteo
            DataRowCollection y = Master_Manager.DataBase.LoadData("SELECT * FROM favorito WHERE  id_casa in (" + accion.id_casas_string + ") LIMIT 1").Rows;
            bool r = y != null && y.Count != 0;
            #endregion
            return r;
        }
		#endregion

		#region Avanced Queries

		/// <summary>
		/// Searches sales with an otherwise empty filter that only sets mostrar_vendidas, passing
		/// true as the second argument and the given database.
		/// </summary>
		public BusquedaVentaResultDTO[] Get_Data_Venta(bool mostrar_vendidos, DataBase db)
		{
			var filter = new BusquedaVentaDTO();
			filter.mostrar_vendidas = mostrar_vendidos;
			return Master_Manager.BusquedaVentaManager.SearchVentas(filter, true, db);
		}
		public BusquedaVentaResultDTO[] Get_Data_Venta(bool mostrar_vendidos)
		{
			var filter = new BusquedaVentaDTO();
			filter.mostrar_vendidas = mostrar_vendidos;
			return Master_Manager.BusquedaVentaManager.SearchVentas(filter, true);
		}

		/// <summary>
		/// Searches rentals with an empty filter and true as the second argument, against the given
		/// database.
		/// </summary>
		public BusquedaRentaResultDTO[] Get_Data_Renta(DataBase db)
		{
			return Master_Manager.BusquedaRentaManager.SearchRentas(new BusquedaRentaDTO(), true, db);
		}
		public BusquedaRentaResultDTO[] Get_Data_Renta()
		{
			return Master_Manager.BusquedaRentaManager.SearchRentas(new BusquedaRentaDTO(), true);
		}

		/// <summary>
		/// Searches exchanges with only mostrar_permutadas set in the filter, against the given
		/// database.
		/// </summary>
		public BusquedaPermutaResultDTO[] Get_Data_Permuta(bool mostrar_permutadas, DataBase db)
		{
			var filter = new BusquedaPermutaDTO();
			filter.mostrar_permutadas = mostrar_permutadas;
			return Master_Manager.BusquedaPermutaManager.SearchPermutas(filter, true, db);
		}
		public BusquedaPermutaResultDTO[] Get_Data_Permuta(bool mostrar_permutadas)
		{
			var filter = new BusquedaPermutaDTO();
			filter.mostrar_permutadas = mostrar_permutadas;
			return Master_Manager.BusquedaPermutaManager.SearchPermutas(filter, true);
		}
		#endregion
        
		#region Insert/Update
		/// <summary>
		/// Quita la operacion de los favoritos de la casa en las dos BD; la fila que se queda sin operaciones se borra
		/// </summary>
		private static void Quitar(long id_casa, string operacion)
		{
			// operacion becomes a column name, so callers pass only the literals venta, renta or
			// permuta. The DELETE has no id_casa condition, so it removes every all-zero row in
			// the table, not only this house's.
			string query = "UPDATE favorito SET " + operacion + " = 0 WHERE id_casa = " + id_casa.ToString() + "; DELETE FROM favorito WHERE venta = 0 AND renta = 0 AND permuta = 0";
			Master_Manager.DataBase.set_Query(query);
			Master_Manager.DataBaseFav.set_Query(query);
		}

        /// <summary>
        /// Sets or clears the venta favorite of a house and returns the new state; if the stored
        /// flag already equals new_value nothing is written. Adding goes through Insert, which
        /// turns venta off when the sale is not active; then false is returned and balance is left
        /// alone. Otherwise the current month's balance row changes in both databases, DataBase
        /// also moving valor_casas_en_venta by the sale's precio while DataBaseFav only counts.
        /// </summary>
        public bool Update(VentaDTO venta, bool new_value)
        {
            #region Validar
			var fav = Get_Data(venta.id_casa);
			if (fav.venta == new_value)
				return new_value;
            #endregion
            #region Query
			if (new_value)
			{
				FavoritoDTO nuevo = new FavoritoDTO() { id_casa = venta.id_casa, venta = true };
				Insert(new FavoritoDTO[] { nuevo });
				if (!nuevo.venta)
					return false;
				// fav was read before Insert, so id == 0 means the house had no favorito row and
				// is a new favorite house: casas_favoritas rises along with casas_en_venta. A
				// house already favorited for renta has id != 0, so only the venta counters
				// change.
				if (fav.id == 0)
				{
					// periodo is matched against the local year and month as YYYY-MM; with no
					// balance row for this month the UPDATE changes nothing.
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas + 1, casas_en_venta = casas_en_venta + 1, valor_casas_en_venta = valor_casas_en_venta + (SELECT precio FROM venta WHERE id_casa = " + venta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas + 1, casas_en_venta = casas_en_venta + 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
				else
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_en_venta = casas_en_venta + 1, valor_casas_en_venta = valor_casas_en_venta + (SELECT precio FROM venta WHERE id_casa = " + venta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_en_venta = casas_en_venta + 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
			}
			else
			{
				Quitar(venta.id_casa, "venta");
				// Uses the flags read before Quitar: if venta was the house's only flag its row
				// has just been deleted, so casas_favoritas drops too.
				if (!fav.renta && !fav.permuta)
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas - 1, casas_en_venta = casas_en_venta - 1, valor_casas_en_venta = valor_casas_en_venta - (SELECT precio FROM venta WHERE id_casa = " + venta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas - 1, casas_en_venta = casas_en_venta - 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
				else
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_en_venta = casas_en_venta - 1, valor_casas_en_venta = valor_casas_en_venta - (SELECT precio FROM venta WHERE id_casa = " + venta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_en_venta = casas_en_venta - 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
			}
			#endregion
			return new_value;
        }

        /// <summary>
        /// Same flow as the venta overload, against the renta counters and renta.precio. Insert
        /// only ever clears venta, so a renta insert is never refused and needs no check
        /// afterwards.
        /// </summary>
        public bool Update(RentaDTO renta, bool new_value)
        {
            #region Validar
            var fav = Get_Data(renta.id_casa);
            if (fav.renta == new_value)
                return new_value;
            #endregion
            #region Query
			if (new_value)
			{
				Insert(new FavoritoDTO[] { new FavoritoDTO() { id_casa = renta.id_casa, renta = true } });
				if (fav.id == 0)
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas + 1, casas_en_renta = casas_en_renta + 1, valor_casas_en_renta = valor_casas_en_renta + (SELECT precio FROM renta WHERE id_casa = " + renta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas + 1, casas_en_renta = casas_en_renta + 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
				else
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_en_renta = casas_en_renta + 1, valor_casas_en_renta = valor_casas_en_renta + (SELECT precio FROM renta WHERE id_casa = " + renta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_en_renta = casas_en_renta + 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
			}
			else
			{
				Quitar(renta.id_casa, "renta");
				if (!fav.venta && !fav.permuta)
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas - 1, casas_en_renta = casas_en_renta - 1, valor_casas_en_renta = valor_casas_en_renta - (SELECT precio FROM renta WHERE id_casa = " + renta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas - 1, casas_en_renta = casas_en_renta - 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
				else
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_en_renta = casas_en_renta - 1, valor_casas_en_renta = valor_casas_en_renta - (SELECT precio FROM renta WHERE id_casa = " + renta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_en_renta = casas_en_renta - 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
			}
			#endregion
			return new_value;
        }

        /// <summary>
        /// Same flow for permuta; the amount comes from permuta.valor rather than from a precio
        /// column.
        /// </summary>
        public bool Update(PermutaDTO permuta, bool new_value)
        {
            #region Validar
            var fav = Get_Data(permuta.id_casa);
            if (fav.permuta == new_value)
                return new_value;
            #endregion
            #region Query
			if (new_value)
			{
				Insert(new FavoritoDTO[] { new FavoritoDTO() { id_casa = permuta.id_casa, permuta = true } });
				if (fav.id == 0)
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas + 1, casas_en_permuta = casas_en_permuta + 1, valor_casas_en_permuta = valor_casas_en_permuta + (SELECT valor FROM permuta WHERE id_casa = " + permuta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas + 1, casas_en_permuta = casas_en_permuta + 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
				else
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_en_permuta = casas_en_permuta + 1, valor_casas_en_permuta = valor_casas_en_permuta + (SELECT valor FROM permuta WHERE id_casa = " + permuta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_en_permuta = casas_en_permuta + 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
			}
			else
			{
				Quitar(permuta.id_casa, "permuta");
				if (!fav.venta && !fav.renta)
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas - 1, casas_en_permuta = casas_en_permuta - 1, valor_casas_en_permuta = valor_casas_en_permuta - (SELECT valor FROM permuta WHERE id_casa = " + permuta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas - 1, casas_en_permuta = casas_en_permuta - 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
				else
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_en_permuta = casas_en_permuta - 1, valor_casas_en_permuta = valor_casas_en_permuta - (SELECT valor FROM permuta WHERE id_casa = " + permuta.id_casa.ToString() + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_en_permuta = casas_en_permuta - 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
			}
			#endregion
			return new_value;
        }

		/// <summary>
		/// Same steps and balance changes as Update(VentaDTO, bool), keyed by a bare house id.
		/// </summary>
		public bool Update(long id_casa, bool new_value)
		{
			#region Validar
			var fav = Get_Data(id_casa);
			if (fav.venta == new_value)
				return new_value;
			#endregion
			#region Query
			if (new_value)
			{
				FavoritoDTO nuevo = new FavoritoDTO() { id_casa = id_casa, venta = true };
				Insert(new FavoritoDTO[] { nuevo });
				if (!nuevo.venta)
					return false;
				if (fav.id == 0)
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas + 1, casas_en_venta = casas_en_venta + 1, valor_casas_en_venta = valor_casas_en_venta + (SELECT precio FROM venta WHERE id_casa = " + id_casa + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas + 1, casas_en_venta = casas_en_venta + 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
				else
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_en_venta = casas_en_venta + 1, valor_casas_en_venta = valor_casas_en_venta + (SELECT precio FROM venta WHERE id_casa = " + id_casa + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_en_venta = casas_en_venta + 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
			}
			else
			{
				Quitar(id_casa, "venta");
				if (!fav.renta && !fav.permuta)
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas - 1, casas_en_venta = casas_en_venta - 1, valor_casas_en_venta = valor_casas_en_venta - (SELECT precio FROM venta WHERE id_casa = " + id_casa + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_favoritas = casas_favoritas - 1, casas_en_venta = casas_en_venta - 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
				else
				{
					Master_Manager.DataBase.set_Query("UPDATE balance SET casas_en_venta = casas_en_venta - 1, valor_casas_en_venta = valor_casas_en_venta - (SELECT precio FROM venta WHERE id_casa = " + id_casa + ") WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
					Master_Manager.DataBaseFav.set_Query("UPDATE balance SET casas_en_venta = casas_en_venta - 1 WHERE periodo = strftime('%Y-%m',date('now', 'localtime'))");
				}
			}
			#endregion
			return new_value;
		}

        /// <summary>
        /// Adds or merges favorites for each entry, sending the same statement to both databases.
        /// Entries are changed in place: venta is set to false without an active sale, and
        /// Update(VentaDTO, bool) reads that flag afterwards to learn whether the insert took
        /// effect.
        /// </summary>
        public void Insert(FavoritoDTO[] f)
        {
            for (int i = 0; i < f.Length; i++)
            {
				DataRowCollection b = Master_Manager.DataBase.LoadData("SELECT fecha, estado FROM venta WHERE estado > 0 AND id_casa = " + f[i].id_casa.ToString() + " LIMIT 1").Rows;
				// A sale counts as active only if a venta row with estado > 0 exists and its fecha
				// is today or later; a fecha that is not a DateTime is taken as today and passes.
				// A fecha of yesterday fails, so venta becomes false, and with renta and permuta
				// also false the entry is skipped.
				if ((b.Count != 0 && DateTime.Compare(b[0].ItemArray[0] is DateTime ? (DateTime)b[0].ItemArray[0] : DateTime.Today, DateTime.Today) >= 0 && (long)b[0].ItemArray[1] != 0) == false)
					f[i].venta = false;
				if (!f[i].venta && !f[i].renta && !f[i].permuta)
					continue;

                #region Validar Tipo
                // Existence is checked in DataBase only, and the answer decides between INSERT and
                // UPDATE in both databases.
                FavoritoDTO x = this.Get_Data(f[i].id_casa);
                if (x.id == 0)
                {
					Master_Manager.DataBase.set_Query("INSERT INTO favorito (id_casa , venta , renta , permuta ) VALUES ( " + f[i].id_casa.ToString() + (f[i].venta ? " , 1 , " : " , 0 , ") + (f[i].renta ? "1 , " : "0 , ") + (f[i].permuta ? "1" : "0") + " )");
					Master_Manager.DataBaseFav.set_Query("INSERT INTO favorito (id_casa , venta , renta , permuta ) VALUES ( " + f[i].id_casa.ToString() + (f[i].venta ? " , 1 , " : " , 0 , ") + (f[i].renta ? "1 , " : "0 , ") + (f[i].permuta ? "1" : "0") + " )");
                }
                else
                {
					// New flags are ORed with the stored ones, so Insert only turns flags on:
					// stored renta = 1 plus an incoming venta gives venta = 1 and renta = 1.
					x.venta = x.venta || f[i].venta;
					x.renta = x.renta || f[i].renta;
					x.permuta = x.permuta || f[i].permuta;
					Master_Manager.DataBase.set_Query("UPDATE favorito SET venta = " + (x.venta ? "1" : "0") + ", renta = " + (x.renta ? "1" : "0") + ", permuta = " + (x.permuta ? "1" : "0") + " WHERE (id_casa = " + f[i].id_casa.ToString() + " )");
					Master_Manager.DataBaseFav.set_Query("UPDATE favorito SET venta = " + (x.venta ? "1" : "0") + ", renta = " + (x.renta ? "1" : "0") + ", permuta = " + (x.permuta ? "1" : "0") + " WHERE (id_casa = " + f[i].id_casa.ToString() + " )");
                }
                #endregion
            }
        }

		/// <summary>
		/// Empties favorito in both databases; balance is not touched.
		/// </summary>
		public void Clear()
		{
			Master_Manager.DataBase.set_Query("DELETE FROM favorito");
			Master_Manager.DataBaseFav.set_Query("DELETE FROM favorito");
		}

		/// <summary>
		/// Deletes rows that hold no data from balance, casa, foto, habitacion and
		/// servicios_adicionales in DataBase only, then rebuilds favorito.
		/// </summary>
		public void CleanTable()
		{
			try
			{
				// balance rows go when all five counters are zero, when periodo is 1900-01, or
				// when fecha_inicio is not before fecha_fin; casa rows go when superficie is 0 and
				// no renta, venta or permuta row refers to them.
				Master_Manager.DataBase.set_Query("DELETE FROM balance WHERE (casas_en_venta = 0 AND casas_en_renta = 0 AND casas_en_permuta = 0 AND casas_visitadas = 0 AND casas_favoritas = 0) OR (periodo = '1900-01') OR (NOT fecha_inicio < fecha_fin)");
				Master_Manager.DataBase.set_Query("DELETE FROM casa WHERE (superficie = 0 AND id NOT IN (SELECT id_casa FROM renta) AND id NOT IN (SELECT id_casa FROM venta) AND id NOT IN (SELECT id_casa FROM permuta))");
				Master_Manager.DataBase.set_Query("DELETE FROM foto WHERE foto IS NULL OR id_casa = 0");
				Master_Manager.DataBase.set_Query("DELETE FROM habitacion WHERE habitaciones IS NULL OR habitaciones = ''");
				Master_Manager.DataBase.set_Query("DELETE FROM servicios_adicionales WHERE amueblada = 0 AND aire_acondicionado = 0 AND bomba_agua = 0 AND calefaccion = 0 AND cercado = 0 AND comision = 0 AND confort = 0 AND domotica = 0 AND electricidad = 0 AND gas = 0 AND hipotecable = 0 AND linea_fija = 0 AND luz_krolar = 0 AND oportunidad = 0 AND rapido_gestion = 0  AND reformado = 0 AND id_casa NOT IN (SELECT id_casa FROM proveedor)");
				
				// The rows must be read before Clear empties the table. Passing them through
				// Insert rewrites favorito in both databases from DataBase's copy and drops venta
				// for houses whose sale is no longer active; entries left with no flag are not
				// written back. Insert leaves balance as it is.
				FavoritoDTO[] f = this.Get_Data();
				this.Clear();
				if (f != null && f.Length != 0)
					Insert(f);
			}
			catch (Exception) { throw; }
        }

		#endregion
    }
}
