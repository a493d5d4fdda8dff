using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

using SolraRix;
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;

#region Comando DB

/// <summary>
/// Clase base abstracta que se usa para mandar datos al manage Asynchronous de Base de Datos
/// </summary>
internal abstract class SyncTask
{
    public bool IsDone = false;

    /// <summary>
    /// Each task has a download phase, Execute(DownloadQueue), and a database phase,
    /// Execute(DataBase). The database phase returns an empty string on success and the exception
    /// message on failure, instead of throwing.
    /// </summary>
    public abstract string Execute(DataBase sender);

    public abstract string Execute(DownloadQueue sender);
}

/// <summary>
/// Comando de tipo Query para el manage Asynchronous de Base de Datos
/// </summary>
internal sealed class QuerySaveTask : SyncTask
{
    private string mQuery = string.Empty;

    #region Constructor

    public QuerySaveTask(string query)
    {
        // An empty query is rejected the same way as null.
        if (query == null || query == string.Empty)
        {
            throw (new ArgumentNullException("query"));
        }

        mQuery = query;
    }

    #endregion


    #region Metodos

    public override string Execute(DataBase sender)
    {
        try
        {
            // Maneja la Base de Datos con el query que recibio
            sender.set_Query(mQuery);
        }

        catch (Exception ex)
        {
            return ex.Message;
        }

        return string.Empty;
    }

    public override string Execute(DownloadQueue sender)
    {
        // A query has no download phase, so it must only be run against the DataBase.
        throw (new InvalidOperationException("Esta Operacion no Soportada"));
    }

    #endregion
}

/// <summary>
/// Comando de tipo Contacto para el manage Asynchronous de Base de Datos
/// </summary>
internal sealed partial class ContactSaveTask : SyncTask
{
    private ContactoDTO mContacto = null;

    #region Constructor

    public ContactSaveTask(ContactoDTO contacto)
    {
        if (contacto == null)
        {
            throw (new ArgumentNullException("contacto"));
        }

        mContacto = contacto;
    }

    #endregion

    #region Metodos

    public override string Execute(DataBase sender)
    {
        try
        {
            ContactosManager.SaveContactoAvatar(mContacto, sender);
        }

        catch (Exception ex)
        {
            return ex.Message;
        }

        return string.Empty;
    }

    /// <summary>
    /// Tries up to MaxRounds times and checks for cancellation before each attempt. On success the
    /// task queues itself on PendingTasks under a lock, so the database phase later saves
    /// avatar_raw. On cancellation or failure nothing is queued.
    /// </summary>
    public override string Execute(DownloadQueue sender)
    {
        string url = DownloadQueue.ImageBaseUrl + StringResources.GetString(-114101322) + mContacto.avatarserver;

        for (int rounds = 0; rounds < DownloadQueue.MaxRounds; rounds++)
        {
            try
            {
                //Chequear si no se esta usando en este momento
                if (sender.IsCancelled)
                {
                    return StringResources.GetString(-114101333);
                }

                // Hace un download synchronico del avatar del contacto
                mContacto.avatar_raw = sender.Downloader.DownloadData(url);

                // Add to Queue of Base de Datos
                lock (DownloadQueue.PendingTasks) DownloadQueue.PendingTasks.Enqueue(this);

                return "Avatar: " + mContacto.id + ", bajado exitosamente";
            }

            catch (Exception ex)
            {
                // Guardar el error en el log
                Utils.Logs.Add_Log(StringResources.GetString(-114101298) + sender.CurrentName + StringResources.GetString(-114101289) + url + StringResources.GetString(-114101280) + ex.Message);

                // Si el recurso no existe no se vuelve a intentar
                if (ex is WebException && ex.Message.Contains(StringResources.GetString(-114101493)))
                {
                    // A WebException whose message contains the missing-resource text ends the
                    // retries early. Every other error is retried.
                    break;
                }
            }
        }

        return "Error bajando el avatar del contacto: " + mContacto.id;
    }

    #endregion
}

/// <summary>
/// Comando de tipo Publicidad para el manage Asynchronous de Base de Datos
/// </summary>
internal sealed class AdvertisementSaveTask : SyncTask
{
    private PublicidadDTO mPublicidad = null;

    #region Constructor

    public AdvertisementSaveTask(PublicidadDTO publicidad)
    {
        //Chequear si hubo un error
        if (publicidad == null)
        {
            throw (new ArgumentNullException("publicidad"));
        }

        mPublicidad = publicidad;
    }

    #endregion

    #region Metodos

    public override string Execute(DataBase sender)
    {
        try
        {
            PublicidadManager.SetData(mPublicidad, sender);
        }

        catch (Exception ex)
        {
            return ex.Message;
        }

        return string.Empty;
    }

    public override string Execute(DownloadQueue sender)
    {
        string result = string.Empty;

        //Chequear si no se esta usando en este momento
        if (sender.IsCancelled)
        {
            return StringResources.GetString(-114101333);
        }

        // Not every failure costs a round. A WebException costs one. An exception with the message
        // matched below costs one every MaxMessageErrors times, and any other exception costs one
        // every MaxWebErrors times. With MaxRounds 3 and MaxMessageErrors 5, repeated
        // matched-message failures allow 15 attempts.
        int webErrors = 0;
        int messageErrors = 0;
        int rounds = 0;
        byte[] imageData = null;
        string url = DownloadQueue.ImageBaseUrl + StringResources.GetString(-114101322) + mPublicidad.server_resource;
        bool downloaded = false;

        while (rounds < DownloadQueue.MaxRounds)
        {
            try
            {
                //Chequear si no se esta usando en este momento
                if (sender.IsCancelled)
                {
                    return StringResources.GetString(-114101333);
                }

                // Hace un download synchronico del banner de la publicidad
                imageData = sender.Downloader.DownloadData(url);

                // Convierte las bytes a imagen para ver si funciono el download
                Utils.fromBytesToImageBrush(imageData);
                // Together with the call above, this only tests that the bytes decode as an image.
                // A failure throws and counts as a failed attempt, and the decoded results are
                // discarded.
                System.Drawing.Image.FromStream(new MemoryStream(imageData));

                downloaded = true;
                break;
            }

            catch (Exception ex)
            {
                string separator = StringResources.GetString(-114101280);

                // Guardar el error en el log
                Utils.Logs.Add_Log(
                    StringResources.GetString(-114101298) + sender.CurrentName +
                    StringResources.GetString(-114101289) + url + separator +
                    (ex.InnerException == null
                        ? string.Empty
                        : ex.InnerException.ToString() + separator +
                          (ex.InnerException.InnerException == null ? string.Empty : ex.InnerException.InnerException.Message) + separator) +
                    ex.Message);

                if (ex.Message == StringResources.GetString(-114101553))
                {
                    messageErrors++;
                    if (messageErrors == DownloadQueue.MaxMessageErrors)
                    {
                        messageErrors = 0;
                        rounds++;
                    }
                }

                else if (ex is WebException)
                {
                    // Si el recurso no existe no se vuelve a intentar
                    if (ex.Message.Contains(StringResources.GetString(-114101493)))
                    {
                        result = StringResources.GetString(-114101535) + mPublicidad.id + StringResources.GetString(-114101756);
                        // A missing resource is recorded on FailedIds and returns at once, without
                        // queuing the database phase.
                        lock (DownloadQueue.FailedIds) DownloadQueue.FailedIds.Enqueue(result);
                        return result;
                    }

                    rounds++;
                    messageErrors = 0;
                }

                else
                {
                    webErrors++;
                    if (webErrors == DownloadQueue.MaxWebErrors)
                    {
                        rounds++;
                        webErrors = 0;
                        messageErrors = 0;
                    }
                }
            }
        }

        // Only a verified download assigns foto_banner_raw and queues the task.
        if (downloaded)
        {
            //Asignar Imagen
            mPublicidad.foto_banner_raw = imageData;

            // Add to Queue of Banners
            lock (DownloadQueue.PendingTasks) DownloadQueue.PendingTasks.Enqueue(this);

            return "Banner: " + mPublicidad.id + ", bajado exitosamente";
        }

        return StringResources.GetString(-114101726) + mPublicidad.id;
    }

    #endregion
}

/// <summary>
/// Comando de tipo Foto para el manage Asynchronous de Base de Datos
/// </summary>
internal sealed class PhotoSaveTask : SyncTask
{
    #region Privates

    #region Variables

    private FotoDTO mFoto = null;

    #endregion

    #endregion

    #region Constructor

    public PhotoSaveTask(FotoDTO foto)
    {
        //Chequear si hubo un error
        if (foto == null)
        {
            throw (new ArgumentNullException("foto"));
        }

        mFoto = foto;
    }

    #endregion


    #region Metodos

    public override string Execute(DataBase sender)
    {
        try
        {
            FotosManager.SaveFotoToDatabase(mFoto, sender);
        }

        catch (Exception ex)
        {
            return ex.Message;
        }

        return string.Empty;
    } 

    /// <summary>
    /// A photo has no download step. This returns success at once and queues nothing, so the
    /// database phase saves mFoto as it was given.
    /// </summary>
    public override string Execute(DownloadQueue sender)
    {
        return "Foto de Visita Virtual bajada exitosamente";
    }
    #endregion
}

#endregion
