/*
 * Holds one Casa record as public fields: reference ids, two id arrays, text fields, counts,
 * flags, coordinates and three dates. Coordinates start as NaN and dates as DateTime.MinValue
 * until they are filled. The only logic is Equals. It compares the inherited id and descripcion
 * and every scalar field, then compares the two id arrays without regard to order.
 */
using System;
using System.Collections.Generic;

namespace SolraRix.Model.DTO
{
    public class CasaDTO : DTO
    {
        public long id_provincia = 0, id_municipio = 0, id_contacto = 0,
                    id_tipo_cocina = 0, id_estado_casa = 0, id_localidad = 0,
                    id_tipo_casa = 0, id_tipo_construccion = 0;
        /// <summary>
        /// id_extras and id_acciones_asociadas may stay null; Equals treats null the same as an
        /// empty array.
        /// </summary>
        public long[] id_extras = null;
        public long[] id_acciones_asociadas = null;

        public string nombre = string.Empty, direccion = string.Empty, fotos_server = string.Empty,
                    visita_virtual_server = string.Empty;

        public int plantas = 0, piso = -1000, bannos = 0;
        public double dormitorios = 0, superficie = +0, latituded  = double.NaN,
                      longituded = double.NaN;
        public bool mostrar = true, priorizado = false, permuta = false, vende = false,
                    renta = false, gratis = false, fotos = false,
                    visita_virtual = false;

        public DateTime fecha_ingreso = DateTime.MinValue,
                        fecha_vencimiento = DateTime.MinValue,
                        fecha_modificado = DateTime.MinValue;
        public CasaDTO()
            : base() { }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two houses are equal only if every scalar field matches and both id arrays hold the same
        /// values in any order. An argument that is not a CasaDTO, including null, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CasaDTO)
            {
                CasaDTO temp = (CasaDTO)obj;
                // latituded and longituded use double.Equals instead of ==, so two NaN coordinates
                // (the default) count as equal; with == two unfilled instances would never be
                // equal.
                if (this.id == temp.id &&
                    this.descripcion == temp.descripcion &&
                    this.id_provincia == temp.id_provincia &&
                    this.id_municipio == temp.id_municipio &&
                    this.id_contacto == temp.id_contacto &&
                    this.id_tipo_cocina == temp.id_tipo_cocina &&
                    this.id_estado_casa == temp.id_estado_casa &&
                    this.id_localidad == temp.id_localidad &&
                    this.id_tipo_casa == temp.id_tipo_casa &&
                    this.id_tipo_construccion == temp.id_tipo_construccion &&
                    this.plantas == temp.plantas &&
                    this.piso == temp.piso &&
                    this.dormitorios == temp.dormitorios &&
                    this.bannos == temp.bannos &&
                    this.fotos == temp.fotos &&
                    this.fotos_server == temp.fotos_server &&
                    this.mostrar == temp.mostrar &&
                    this.visita_virtual_server == temp.visita_virtual_server &&
                    this.visita_virtual == temp.visita_virtual &&
                    this.priorizado == temp.priorizado &&
                    this.permuta == temp.permuta &&
                    this.vende == temp.vende &&
                    this.renta == temp.renta &&
                    this.gratis == temp.gratis &&
                    this.nombre == temp.nombre &&
                    this.direccion == temp.direccion &&
                    this.superficie == temp.superficie &&
                    this.latituded.Equals(temp.latituded) &&
                    this.longituded.Equals(temp.longituded) &&
                    this.fecha_ingreso == temp.fecha_ingreso &&
                    this.fecha_vencimiento == temp.fecha_vencimiento &&
                    this.fecha_modificado == temp.fecha_modificado)
                {
                    // Null arrays are replaced by empty arrays on both this instance and the
                    // argument, so calling Equals can change the fields of either object.
                    if (this.id_extras == null)
                        this.id_extras = new long[0];
                    if (temp.id_extras == null)
                        temp.id_extras = new long[0];

                    if (this.id_extras.Length == temp.id_extras.Length)
                    {
                        // Sorted copies are compared element by element, and the fields keep their
                        // own order. Order does not matter but duplicates do: {3,1} equals {1,3},
                        // while {1,1,3} and {1,3,3} differ at the second element.
                        List<long> A = new List<long>(this.id_extras);
                        List<long> B = new List<long>(temp.id_extras);

                        A.Sort();
                        B.Sort();

                        for (int i = 0; i < A.Count; i++)
                            if (A[i] != B[i])
                                return false;

                        if (this.id_acciones_asociadas == null)
                            this.id_acciones_asociadas = new long[0];
                        if (temp.id_acciones_asociadas == null)
                            temp.id_acciones_asociadas = new long[0];

                        // Arrays of different lengths fall through to return false; the method
                        // returns true only after both array pairs match.
                        if (this.id_acciones_asociadas.Length == temp.id_acciones_asociadas.Length)
                        {
                            A = new List<long>(this.id_acciones_asociadas);
                            B = new List<long>(temp.id_acciones_asociadas);

                            A.Sort();
                            B.Sort();

                            for (int i = 0; i < A.Count; i++)
                                if (A[i] != B[i])
                                    return false;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
