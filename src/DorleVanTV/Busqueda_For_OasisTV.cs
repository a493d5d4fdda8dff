/*
 * Declares Info, an enumeration naming the fields of a property record, from reference number and
 * location to contact details, price condition, descriptions, extras and services.
 */
using SolraRix.Controller;
using SolraRix.Model;
using SolraRix.Model.Managers;

namespace SolraRix.DorleVanTV
{
    public enum Info
    {
        /// <summary>
        /// Members take default values from 0 for ref_number to 19 for servicios, so inserting or
        /// reordering members shifts the numbers.
        /// </summary>
        ref_number,
        cuartos_Banos,
        superficie,
        piso,
        tipo_propiedad, 
        tipo_construccion,
        tipo_estado,
        tipo_cocina,
        provincia,
        municipio,
        localidad,
        contact_nombre, 
        contact_telefono,
        contact_correo,
        contact_es_gestor,
        precio_condicion,
        descripcion_inmueble,
        descripcion_operacion,
        extras,
        servicios
    }
}
