/*
 * Mutable state for one visit upload, pairing a DownloadJob with collected messages, any error, a
 * title, the visit, its photos, casa id and query text. The collections start empty.
 */
using System;
using System.Collections.Generic;
using SolraRix;
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using ElriTo.Connection;

internal sealed class VisitUploadState
{
    public Exception Error = null;
    public String Title = string.Empty;

    public DownloadJob Job;
    public List<string> Messages = new List<string>();
    public VisitaVirtualDTO Visit = null;
    public List<FotoDTO> Photos = new List<FotoDTO>();
    public long CasaId = 0;

    public string Queries = String.Empty;
}
