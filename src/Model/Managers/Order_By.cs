/*
 * Declares Order_By. Price, recency and surface each appear in two directions, plus three other
 * orders.
 */
using System.Data.SQLite;

namespace SolraRix.Model.Managers
{
    public enum Order_By
    {
        Precio_mayor,
        Precio_menor,
        Reciente_mas,
        Reciente_menos,
        Supeficie_mayor,
        Supeficie_menor,
        Geografia,
        FotosVisitasVirtuales,
        Default
    }
}
