/*
 * Renders a still image for each sale and exchange listing that is not marked Cumplida and has a
 * cover photo, and writes it as a JPEG for a TV slideshow using GDI+ on a background thread.
 * Create copies the arguments, sizes the shared fonts from the target screen height and starts a
 * BackgroundWorker. The worker's DoWork handler queries the listings, wipes and recreates the
 * output folder, then draws and saves one image per listing. Each image is the photo fitted inside
 * an orange frame the size of the screen, with one text line per requested field in the top-left
 * corner. IsWorking, Complete and ReportProgress expose the run's state to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using SolraRix.Model.DTO;
using System.ComponentModel;

namespace SolraRix.DorleVanTV
{
    /// <summary>
    /// Each instance runs one job at a time: IsWorking goes true in Create and returns to false
    /// only in the worker's completion handler, so calling Create again before then throws. The
    /// fonts and layout offsets are static, so every instance draws with the fonts set by the most
    /// recent Create.
    /// </summary>
    public class DorleVanTV
    {
        /// <summary>
        /// Evento usado para informar el progreso del proceso de creacion de las imagenes para el pase de imagenes
        /// </summary>
        public event EventHandler ReportProgress = null;
        /// <summary>
        /// Determina si la tarea esta siendo ejecutada
        /// </summary>
        public bool IsWorking { get { return this.m_isworking; } }
        private void SetIsWorking(bool value) { m_isworking = value; }

        private bool m_isworking = false;

        /// <summary>
        /// Determina si el proceso se completo bien
        /// </summary>
        public bool Complete { get { return this.m_complete; } }
        private void SetSuccess(bool value) { this.m_complete = value; }
        private bool m_complete = false;

        private TV_arg m_TVargs =  null;
        private BackgroundWorker m_TVgenerator = null;
        private string m_DorleVanDir_Name = Path.DirectorySeparatorChar + "DorleVan" + Path.DirectorySeparatorChar;
        /// <summary>
        /// Total number of listings fetched, including those skipped later. ProcessedElements
        /// counts only listings that went through drawing, so it can end below this total. It is
        /// only ever incremented, so across several runs on one instance it keeps adding up.
        /// </summary>
        private int NumElemToProcess = 0;
        private int ProcessedElements = 0;
        public DorleVanTV()
        {
            this.SetIsWorking(false);
        }

        private static Font PrintFont = new Font("Arial", 26, FontStyle.Regular, GraphicsUnit.Pixel);
        private static Font DestacadoFont = new Font("Arial", 26, FontStyle.Bold, GraphicsUnit.Pixel);

        private static int Text_OffSet = 40;
        private static int Line_Spacing = 10;
        private static int upper_height_offset = 10;
        private static int lower_height_offset = 20;

        /// <summary>
        /// Invoca la generacion de las imagenes para el pase de imagenes. Si el TV ya esta en ejecucion, se produce una exception
        /// </summary>
        public void Create(TV_arg arguments)
        {
            // Throws before touching any state if a run is active. The arguments are cloned, so
            // later edits to the caller's width, height or directory do not reach this run; the
            // Info list and byte array are still shared with the caller's object.
            if(this.IsWorking)
            {
                throw new InvalidOperationException("TV is already working");
            }

            this.m_TVargs = arguments.Clone();
            // The fonts are sized before the worker starts because WriteOnRawImage reads the
            // static fonts from the worker thread.
            this.SetFonts(this.m_TVargs);

            this.m_TVgenerator = new BackgroundWorker();
            this.m_TVgenerator.WorkerSupportsCancellation = true;
            this.m_TVgenerator.WorkerReportsProgress = true;
            this.m_TVgenerator.RunWorkerCompleted += this.M_TVgenerator_RunWorkerCompleted;
            this.m_TVgenerator.ProgressChanged += this.M_TVgenerator_ProgressChanged;
            this.m_TVgenerator.DoWork += this.M_TVgenerator_DoWork;

            // IsWorking is set before RunWorkerAsync, so a Create call made right after this one
            // already sees it and throws.
            this.SetIsWorking(true);
            this.m_TVgenerator.RunWorkerAsync(this.m_TVargs);
        }

        /// <summary>
        /// The font size is one thirtieth of the target height, using integer division: 768 gives
        /// 25 px and 1080 gives 36 px. A height below 30 gives size 0, which the Font constructor
        /// rejects with an exception, so Create throws before any worker starts.
        /// </summary>
        private void SetFonts(TV_arg param_arguments)
        {
            PrintFont = new Font("Arial", param_arguments.TargetScreenHeight / 30, FontStyle.Regular, GraphicsUnit.Pixel);
            DestacadoFont = new Font("Arial", param_arguments.TargetScreenHeight / 30, FontStyle.Bold, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Runs on the worker thread. It fetches all sale and exchange listings with default search
        /// filters, resets the output folder and renders sales before exchanges. An exception from
        /// either search escapes to the worker and ends the run with Complete still false.
        /// </summary>
        private void M_TVgenerator_DoWork(object sender, DoWorkEventArgs e)
        {
            this.SetIsWorking(true);
            // Cleared at the start so a caller polling Complete during this run does not see the
            // previous run's result.
            this.SetSuccess(false);
            BackgroundWorker worker = (BackgroundWorker)sender;
            string directory_path = this.m_TVargs.Directory + Path.DirectorySeparatorChar + this.m_DorleVanDir_Name + Path.DirectorySeparatorChar;


            BusquedaVentaResultDTO[] Venta_Elements = Model.Managers.Master_Manager.BusquedaVentaManager.SearchVentas(new BusquedaVentaDTO(), false);
            BusquedaPermutaResultDTO[] Permuta_Elements = Model.Managers.Master_Manager.BusquedaPermutaManager.SearchPermutas(new BusquedaPermutaDTO(), false);
            this.NumElemToProcess = Venta_Elements.Length + Permuta_Elements.Length;
            worker.ReportProgress(0);
            string venta_files = directory_path + "venta" + Path.DirectorySeparatorChar;
            string permuta_files = directory_path + "permuta" + Path.DirectorySeparatorChar;
            bool deleted = true;
            bool created = true;
            int guardadas = 0, fallidas = 0;
            // The folder is removed recursively so that images of listings no longer returned do
            // not remain. If deletion fails, creation is skipped and nothing is written.
            if(Directory.Exists(directory_path))
            {
                try
                {
                    Directory.Delete(directory_path, true);
                }
                catch(Exception exc ) {
                    deleted = false;
                }
            }
            if (deleted)
            {
                try
                {
                    Directory.CreateDirectory(directory_path);
                }
                catch (Exception exc)
                {
                    created = false;
                }
            }

            if (deleted && created)
            {

                foreach (BusquedaVentaResultDTO result in Venta_Elements)
                {
                    // Listings marked Cumplida are skipped without counting toward progress, and
                    // so are listings with no cover image in the check below.
                    if (result.Cumplida) continue;
                    
                    if (result.Image_Portada_TopResolution_Raw != null)
                    {
                        string ImageRoute = string.Empty;
                        Bitmap ImageData = null;

                        try
                        {
                            // WriteOnRawImage returns null for empty or undecodable bytes. The
                            // Save call below then throws inside this try, and the listing is
                            // counted as failed.
                            ImageData = WriteOnRawImage(result.Image_Portada_TopResolution_Raw, this.m_TVargs.TargetScreenWidth, this.m_TVargs.TargetScreenHeight, GetStringsInBusquedaResult(result, m_TVargs));

                            // Files are grouped as venta/Provincia/Municipio/id.jpg, with the
                            // province and municipality text used in the path as it comes from the
                            // listing.
                            ImageRoute = venta_files + result.Provincia + Path.DirectorySeparatorChar + result.Municipio;

                            if (!Directory.Exists(ImageRoute))
                            {
                                Directory.CreateDirectory(ImageRoute);
                            }

                            ImageRoute = ImageRoute + Path.DirectorySeparatorChar + result.casa.id + ".jpg";

                            ImageData.Save(ImageRoute, ImageFormat.Jpeg);
                            guardadas++;
                        }
                        catch (Exception exc)
                        {
                            //No pasa nada si una imagen se gravizca
                            fallidas++;
                        }
                        // The bitmap is disposed outside the try so it is released whether or not
                        // the save succeeded.
                        if (ImageData != null) ImageData.Dispose();

                        // The value passed is a running count of drawn listings, not a percentage.
                        worker.ReportProgress(++this.ProcessedElements);
                    }
                }

                foreach (BusquedaPermutaResultDTO result in Permuta_Elements)
                {
                    if (result.Cumplida) continue;
                    
                    if (result.Image_Portada_TopResolution_Raw != null)
                    {
                        string ImageRoute = string.Empty;
                        Bitmap ImageData = null;

                        try
                        {
                            ImageData = WriteOnRawImage(result.Image_Portada_TopResolution_Raw, this.m_TVargs.TargetScreenWidth, this.m_TVargs.TargetScreenHeight, GetStringsInBusquedaResult(result, m_TVargs));

                            ImageRoute = permuta_files + result.Provincia + Path.DirectorySeparatorChar + result.Municipio;

                            if (!Directory.Exists(ImageRoute))
                            {
                                Directory.CreateDirectory(ImageRoute);
                            }

                            ImageRoute = ImageRoute + Path.DirectorySeparatorChar + result.casa.id + ".jpg";

                            ImageData.Save(ImageRoute, ImageFormat.Jpeg);
                            guardadas++;
                        }
                        catch (Exception exc)
                        {
                            //No pasa nada si una imagen se gravizca
                            fallidas++;
                        }
                        if (ImageData != null) ImageData.Dispose();

                        worker.ReportProgress(++this.ProcessedElements);
                    }
                }
            }

            // no se completa si la carpeta no se pudo rehacer o si fallaron todas las imagenes
            this.SetSuccess(deleted && created && (guardadas > 0 || fallidas == 0));
            // Reported after Complete is set, so a subscriber reacting to this last event reads
            // the final result. For example, 0 saved and 0 failed (nothing to draw) gives true, 0
            // saved and 3 failed gives false, and 1 saved and 5 failed gives true.
            worker.ReportProgress(this.ProcessedElements);
        }

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context captured by RunWorkerAsync,
        /// such as a UI thread. It is forwarded with empty EventArgs, so subscribers get no
        /// progress amount from the event itself.
        /// </summary>
        private void M_TVgenerator_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.ReportProgress == null) return;
            this.ReportProgress(this, new EventArgs());
        }

        /// <summary>
        /// Runs after DoWork ends, including when it threw. IsWorking goes back to false only here,
        /// which lets Create be called again.
        /// </summary>
        private void M_TVgenerator_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.SetIsWorking(false);
        }

        /// <summary>
        /// Builds the text lines for a listing in the order of arguments.Info, so the caller's list
        /// decides both which lines appear and their order; a value listed twice yields its line
        /// twice. Fields checked against an empty string are left out when empty, and any Info
        /// value not handled by the switch adds nothing. The WPF renderer uses this too.
        /// </summary>
        internal static string[] GetStringsInBusquedaResult(BusquedaResultDTO BusqRes, TV_arg arguments)
        {
            List<string> Return = new List<string>();
            BusquedaVentaResultDTO venta = BusqRes as BusquedaVentaResultDTO;
            BusquedaPermutaResultDTO permuta = BusqRes as BusquedaPermutaResultDTO;

            foreach (Info info in arguments.Info)
            {
                switch (info)
                {
                    case Info.ref_number: Return.Add("Ref: " + BusqRes.casa.id); break;
                    case Info.cuartos_Banos: Return.Add("Cuartos: " + BusqRes.Dormitorios + " - Banos: " + BusqRes.Bannos); break;
                    case Info.superficie: Return.Add("Superficie: " + BusqRes.Superficie + " m2"); break;
                    // The floor is left out when it equals the value a newly constructed CasaDTO
                    // holds.
                    case Info.piso: if (BusqRes.Piso != new CasaDTO().piso) Return.Add("Piso: " + BusqRes.Piso); break;
                    case Info.tipo_propiedad: Return.Add("Tipo: " + BusqRes.Tipo_casa); break;
                    case Info.tipo_construccion: Return.Add("Construccion: " + BusqRes.Tipo_construccion); break;
                    case Info.tipo_estado: Return.Add("Estado: " + BusqRes.Estado_casa); break;
                    case Info.tipo_cocina: Return.Add("Cocina: " + BusqRes.Tipo_cocina); break;
                    case Info.provincia: Return.Add(BusqRes.Provincia); break;
                    case Info.municipio: Return.Add(BusqRes.Municipio); break;
                    case Info.localidad: if (BusqRes.Localidad != string.Empty) Return.Add(BusqRes.Localidad); break;
                    case Info.contact_nombre:
                    case Info.contact_telefono:
                    case Info.contact_correo:
                    case Info.contact_es_gestor:
                    case Info.servicios:
                        // Every contact-related value goes through GetStringInContacto, which
                        // returns an empty string for a missing contact or a blank field; those
                        // results are dropped here.
                        string contacto = GetStringInContacto(BusqRes, info);
                        if (contacto != string.Empty) Return.Add(contacto);
                        break;
                    case Info.precio_condicion:
                        if (venta != null) Return.Add("Precio: " + venta.Precio);
                        if (permuta != null) Return.Add("Condicion: " + permuta.Condicion);
                        break;
                    case Info.descripcion_inmueble: if (BusqRes.Casa_Descripcion != string.Empty) Return.Add(BusqRes.Casa_Descripcion); break;
                    case Info.descripcion_operacion:
                        if (venta != null && venta.Venta_Descripcion != string.Empty) Return.Add(venta.Venta_Descripcion);
                        if (permuta != null && permuta.Permuta_Descripcion != string.Empty) Return.Add(permuta.Permuta_Descripcion);
                        break;
                    case Info.extras: if (BusqRes.Extras != string.Empty) Return.Add("Extras: " + BusqRes.Extras); break;
                }
            }

            return Return.ToArray();
        }

        /// <summary>
        /// Linea con los datos del contacto de la casa (el contacto tiene el avatar, tipo WPF: aparte del resto)
        /// </summary>
        private static string GetStringInContacto(BusquedaResultDTO BusqRes, Info info)
        {
            // With no contact, every case yields an empty string. The name line is returned even
            // when the name is empty, giving just the Contacto label, while the phone, mail,
            // gestor and servicios lines are returned only when non-empty.
            ContactoDTO contacto = BusqRes.Contacto;
            if (contacto == null) return string.Empty;

            switch (info)
            {
                case Info.contact_nombre: return "Contacto: " + contacto.nombre;
                case Info.contact_telefono: return contacto.telefonos == string.Empty ? string.Empty : "Tel: " + contacto.telefonos;
                case Info.contact_correo: return contacto.correos == string.Empty ? string.Empty : "Correo: " + contacto.correos;
                case Info.contact_es_gestor: return contacto.nombre_gestor == string.Empty ? string.Empty : "Gestor: " + contacto.nombre_gestor;
                case Info.servicios: return contacto.servicios == string.Empty ? string.Empty : "Servicios: " + contacto.servicios;
            }
            return string.Empty;
        }

        /// <summary>
        /// Decodes the bytes, scales the photo to fit a canvas of exactly ImageWidth by ImageHeight
        /// while keeping its aspect ratio, centers it over an orange fill and draws each string as
        /// a line. Returns null for null, empty or undecodable input; otherwise the caller owns and
        /// disposes the bitmap.
        /// </summary>
        private static Bitmap WriteOnRawImage(byte[] RawImage, int ImageWidth, int ImageHeight, string[] Strings)
        {
            if (RawImage != null && RawImage.Length > 0)
            {
                System.Drawing.Image ImageData = null;
                // The stream stays open until the image is disposed in the finally block, because
                // an image loaded with Image.FromStream needs its stream for as long as the image
                // lives.
                MemoryStream RawStream = new MemoryStream(RawImage);
                try
                {
                    ImageData = System.Drawing.Image.FromStream(RawStream);
                }
                catch
                {
                    RawStream.Dispose();
                    return null;
                }

                int SourceWidth = ImageData.Width;
                int SourceHeight = ImageData.Height;

                //LA IMAGEN SE VA A COMPORTAR SIEMPRE AFITADA A LA PANTALLA
                float Ratio = 0;
                float RatioWidth = 0;
                float RatioHeight = 0;



                RatioWidth = (float)ImageWidth / (float)SourceWidth;
                RatioHeight = (float)ImageHeight / (float)SourceHeight;



                // The smaller ratio wins so the whole photo fits, and photos smaller than the
                // screen are enlarged. On 1366x768 with a 1000x1000 photo, the width ratio is
                // 1.366 and the height ratio is 0.768. The photo is drawn 768x768 at x 299, y 0,
                // with orange bands on the left and right.
                if (RatioHeight < RatioWidth)
                {
                    Ratio = RatioHeight;
                }
                else
                {
                    Ratio = RatioWidth;
                }



                int DestinationWidth = (int)(SourceWidth * Ratio);
                int DestinationHeight = (int)(SourceHeight * Ratio);


                Bitmap ResizedImage = new Bitmap(ImageWidth, ImageHeight);
                Graphics ImageHandler = Graphics.FromImage(ResizedImage);
                try
                {
                    ImageHandler.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    ImageHandler.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;


                    ImageHandler.FillRectangle(Brushes.Orange, 0, 0, ImageWidth, ImageHeight);
                    ImageHandler.DrawImage(ImageData, (ImageWidth - DestinationWidth) / 2, (ImageHeight - DestinationHeight) / 2, DestinationWidth, DestinationHeight);


                    ImageHandler.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                    // The line pitch is 1.3 times the font height, and line i is drawn at y =
                    // pitch * i + upper_height_offset. With a pitch of 39, lines start at 10, 49
                    // and 88. Lines past the bottom edge are clipped.
                    int upper_position_offset = (int)(PrintFont.Height * 1.3);
                    for (int i = 0; i < Strings.Length; i++)
                    {
                        DrawStringOnImage(Strings[i], ImageHandler, Text_OffSet, upper_position_offset * i + upper_height_offset);
                    }

                    ImageHandler.Flush();
                }
                catch
                {
                    // On failure the half-drawn bitmap is released before rethrowing, so it is
                    // never handed out. The finally block still frees the graphics, the source
                    // image and the stream.
                    ResizedImage.Dispose();
                    throw;
                }
                finally
                {
                    ImageHandler.Dispose();
                    ImageData.Dispose();
                    RawStream.Dispose();
                }



                return ResizedImage;
            }

            return null;
        }

        /// <summary>
        /// Draws one red line over a translucent grey box measured to the text's size, so the text
        /// stays readable on any photo. The gradient spans a single pixel vertically and the brush
        /// tiles by default, so the grey alternates row by row down the box.
        /// </summary>
        private static void DrawStringOnImage(string TextToWrite, Graphics GraphicalObject, int XPosition, int YPosition)
        {
            SizeF StringSize = GraphicalObject.MeasureString(TextToWrite, PrintFont);

            //(0, 0) is the top left corner of the image
            //draws an gray sub-image that forms some kind of shadow
            System.Drawing.Drawing2D.LinearGradientBrush ShadowBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, 1), Color.FromArgb(100, 128, 128, 128), Color.FromArgb(200, 128, 128, 128));
            GraphicalObject.FillRectangle(ShadowBrush, XPosition, YPosition, StringSize.Width, StringSize.Height);
            // Only the brush created here is disposed; Brushes.Red and PrintFont are shared and
            // must stay alive.
            ShadowBrush.Dispose();
            GraphicalObject.DrawString(TextToWrite, PrintFont, System.Drawing.Brushes.Red, XPosition, YPosition, StringFormat.GenericDefault);
        }
    }
}
