/*
 * Declares the contract for a holder of search criteria. Each criterion has a getter, a setter and
 * a reset, except location, which has only a combined reset. List criteria travel as
 * Item_Seleccionable arrays and single criteria as Item_Value. The interface fixes no order of
 * calls, and the implementing class decides what a reset restores and when Cambio is set.
 */
using SolraRix.Model;

namespace SolraRix.Controller
{
    public interface IBusqueda
    {
        /// <summary>
        /// A read-write flag that the interface does not tie to any Set or Reset call.
        /// </summary>
        bool Cambio { get; set; }

        Item_Seleccionable[] Get_Provincia();
        Item_Seleccionable[] Get_Municipio();
        Item_Seleccionable[] Get_Localidad();
        Item_Seleccionable[] Get_TipoCasa();
        Item_Seleccionable[] Get_EstadoCasa();
        Item_Seleccionable[] Get_TipoConstruccion();
        Item_Seleccionable[] Get_TipoCocina();
        Item_Seleccionable[] Get_Extras();
        Item_Value Get_Habitaciones();
        Item_Value Get_Bannos();
        Item_Value Get_Pisos();
        Item_Value Get_Altura();

        /// <summary>
        /// Position and count are plain ints with no range stated here.
        /// </summary>
        void Set_elementos_desde(int pos);
        void Set_elementos_cantidad(int cantidad);

        void Set_Provincia(Item_Seleccionable[] items);
        void Set_Municipio(Item_Seleccionable[] items);
        void Set_Localidad(Item_Seleccionable[] items);
        void Set_TipoCasa(Item_Seleccionable[] items);
        void Set_EstadoCasa(Item_Seleccionable[] items);
        void Set_TipoConstruccion(Item_Seleccionable[] items);
        void Set_TipoCocina(Item_Seleccionable[] items);
        void Set_Extras(Item_Seleccionable[] items);
        void Set_Habitaciones(Item_Value item);
        void Set_Bannos(Item_Value item);
        void Set_Pisos(Item_Value item);
        void Set_Altura(Item_Value item);

        /// <summary>
        /// Unlike the other resets, this one has no Get or Set member of the same name.
        /// </summary>
        void Reset_Ubicacion();
        void Reset_TipoCasa();
        void Reset_EstadoCasa();
        void Reset_TipoConstruccion();
        void Reset_TipoCocina();
        void Reset_Extras();
        void Reset_Habitaciones();
        void Reset_Bannos();
        void Reset_Pisos();
        void Reset_Altura();
        void Reset_Busqueda();
    }
}
