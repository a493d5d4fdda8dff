/*
 * Groups a VisitaVirtualDTO with its casa id, photo list, query text and a PublicidadDTO. The
 * photo list starts empty rather than null.
 */
using System.Collections.Generic;

using SolraRix;
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;

internal sealed class VisitPayload
{
    #region Propiedades

    public VisitaVirtualDTO Visit = null;
    public long CasaId = 0;
    public List<FotoDTO> Photos = new List<FotoDTO>();
    public string Queries = string.Empty;

    public PublicidadDTO Advertisement = null;

    #endregion
}
