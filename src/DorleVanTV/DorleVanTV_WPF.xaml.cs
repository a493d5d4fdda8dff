/*
 * Writes slideshow JPEG files into the same folder layout as DorleVanTV, but renders each frame
 * with WPF on this window's dispatcher thread. Create copies the arguments, resizes the layout
 * panel to the target screen and starts a BackgroundWorker. Its DoWork handler creates a hidden
 * helper window once, fetches the listings and rebuilds the output folder. For each listing with a
 * cover image, it marshals WriteOnRawImage to the dispatcher, gets back a frozen
 * RenderTargetBitmap and encodes it as JPEG on the worker thread. IsWorking, Complete and
 * ReportProgress follow the same rules as in DorleVanTV.
 */
using SolraRix.Model.DTO;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Shapes;
using Path = System.IO.Path;

namespace SolraRix.DorleVanTV
{
    /// <summary>
    /// Esta clase es utilizada para la generacion de los .jpg a ser usados por el TV.
    /// </summary>
    public class DorleVanTV_WPF : Window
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

        private TV_arg m_TVargs = null;
        private BackgroundWorker m_TVgenerator = null;
        private string m_DorleVanDir_Name = Path.DirectorySeparatorChar + "DorleVan" + Path.DirectorySeparatorChar;


        /// <summary>
        /// Layout panel built in Init and resized by SetPanelSize; WriteOnRawImage renders the
        /// helper window's canvas, not this panel.
        /// </summary>
        private Grid m_MainPanel = null;
        private StackPanel m_InformationPanel = null;
        private Image m_InmuebleImage = null;
        private TextBlock m_InfoText = null;

        private int NumElemToProcess = 0;
        private int ProcessedElements = 0;

        private static int Text_OffSet = 40;
        private static int Line_Spacing = 10;
        private static int upper_height_offset = 10;
        private static int lower_height_offset = 20;

        public DorleVanTV_WPF()
        {
            // Init must run before SetPanelSize, which reads m_MainPanel.
            this.Init();
            this.SetIsWorking(false);
        }

        /// <summary>
        /// Builds a black grid at a default 1366x768 that holds an image element and a stack panel
        /// with a large title text. Measure, Arrange and UpdateLayout are called directly so the
        /// grid gets a computed layout at that size without being shown.
        /// </summary>
        private void Init()
        {
            this.m_MainPanel = new Grid();
            this.m_MainPanel.Background = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            this.m_MainPanel.Width = 1366;
            this.m_MainPanel.Height = 768;
            this.m_MainPanel.Measure(new System.Windows.Size(this.m_MainPanel.Width, this.m_MainPanel.Height));
            this.m_MainPanel.Arrange(new Rect(new System.Windows.Size(this.m_MainPanel.Width, this.m_MainPanel.Height)));
            this.m_MainPanel.UpdateLayout();

            this.m_InmuebleImage = new Image
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };

            this.m_MainPanel.Children.Add(this.m_InmuebleImage);

            this.m_InformationPanel = new StackPanel
            {
            };

            this.m_MainPanel.Children.Add(this.m_InformationPanel);

            this.m_InfoText = new TextBlock
            {
                Text = "DorleVan TV",
                FontSize = 100,
                FontWeight = FontWeights.Bold,
            };

            this.m_InformationPanel.Children.Add(this.m_InfoText);
        }

        /// <summary>
        /// Invoca la generacion de las imagenes para el pase de imagenes. Si el TV ya esta en ejecucion, se produce una exception
        /// </summary>
        [STAThread]
        public void Create(TV_arg arguments)
        {
            // Same guard and cloning as DorleVanTV.Create; the clone shares its Info list and byte
            // array with the caller's object.
            if (this.IsWorking)
            {
                throw new InvalidOperationException("TV is already working");
            }

            this.m_TVargs = arguments.Clone();
            // Runs on the calling thread before the worker starts, because WPF elements can only
            // be used from the thread that owns them.
            this.SetPanelSize(this.m_TVargs);

            this.m_TVgenerator = new BackgroundWorker();
            this.m_TVgenerator.WorkerSupportsCancellation = true;
            this.m_TVgenerator.WorkerReportsProgress = true;
            this.m_TVgenerator.RunWorkerCompleted += this.M_TVgenerator_RunWorkerCompleted;
            this.m_TVgenerator.ProgressChanged += this.M_TVgenerator_ProgressChanged;
            this.m_TVgenerator.DoWork += this.M_TVgenerator_DoWork;

            // Set before starting so an immediate second Create throws.
            this.SetIsWorking(true);
            this.m_TVgenerator.RunWorkerAsync(this.m_TVargs);
        }

        private void SetPanelSize(TV_arg param_arguments)
        {
            this.m_MainPanel.Width = param_arguments.TargetScreenWidth;
            this.m_MainPanel.Height = param_arguments.TargetScreenHeight;
            this.m_MainPanel.Measure(new System.Windows.Size(this.m_MainPanel.Width, this.m_MainPanel.Height));
            this.m_MainPanel.Arrange(new Rect(new System.Windows.Size(this.m_MainPanel.Width, this.m_MainPanel.Height)));
            this.m_MainPanel.UpdateLayout();
        }

        [STAThread]
        private void M_TVgenerator_DoWork(object sender, DoWorkEventArgs e)
        {
            this.SetIsWorking(true);
            this.SetSuccess(false);

            // The helper window is created once per instance and reused by every later run; its
            // Canvas is what WriteOnRawImage draws on.
            if (this.temporal_window == null)
            {
                // la ventana se crea en el hilo STA de esta ventana, no en el del BackgroundWorker
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.temporal_window = new MainWindow
                    {
                        Width = 100,
                        Height = 100,
                        Visibility = Visibility.Hidden
                    };

                    this.temporal_window.Show();
                }));
            }


            BackgroundWorker worker = (BackgroundWorker)sender;
            string directory_path = this.m_TVargs.Directory + Path.DirectorySeparatorChar + this.m_DorleVanDir_Name + Path.DirectorySeparatorChar;


            // Same default-filter searches as the GDI+ version; an exception here ends the run
            // with Complete still false.
            BusquedaVentaResultDTO[] Venta_Elements = Model.Managers.Master_Manager.BusquedaVentaManager.SearchVentas(new BusquedaVentaDTO(), false);
            BusquedaPermutaResultDTO[] Permuta_Elements = Model.Managers.Master_Manager.BusquedaPermutaManager.SearchPermutas(new BusquedaPermutaDTO(), false);
            this.NumElemToProcess = Venta_Elements.Length + Permuta_Elements.Length;
            worker.ReportProgress(0);
            string venta_files = directory_path + "venta" + Path.DirectorySeparatorChar;
            string permuta_files = directory_path + "permuta" + Path.DirectorySeparatorChar;
            bool deleted = true;
            bool created = true;
            int guardadas = 0, fallidas = 0;
            // Deletion and recreation follow the same rules as in DorleVanTV: if either fails,
            // nothing is rendered.
            if (Directory.Exists(directory_path))
            {
                try
                {
                    Directory.Delete(directory_path, true);
                }
                catch (Exception exc)
                {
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

                List<string> strings = new List<string>();

                foreach (BusquedaVentaResultDTO result in Venta_Elements)
                {
                    if (result.Cumplida) continue;

                    strings.Clear();
                    strings.Add(result.Provincia + " - " + result.Municipio);
                    if (result.casa.direccion != null && result.casa.direccion != string.Empty)
                    {
                        strings.Add("Dir: " + result.casa.direccion);
                    }

                    // Listings marked Cumplida, and those with no cover image, are skipped and do
                    // not advance progress.
                    if (result.Image_Portada_TopResolution_Raw != null)
                    {
                        string ImageRoute = string.Empty;
                        RenderTargetBitmap ImageData = null;

                        try
                        {
                            // Dispatcher.Invoke blocks the worker until the delegate finishes on
                            // the window's thread and returns the result as object, hence the
                            // cast. A null result for empty bytes makes BitmapFrame.Create throw
                            // below, so the listing counts as failed.
                            ImageData = (RenderTargetBitmap)this.Dispatcher.Invoke(new Func<RenderTargetBitmap>(() => WriteOnRawImage(result.Image_Portada_TopResolution_Raw, this.m_TVargs.TargetScreenWidth, this.m_TVargs.TargetScreenHeight, DorleVanTV.GetStringsInBusquedaResult(result, m_TVargs))));

                            ImageRoute = venta_files + result.Provincia + Path.DirectorySeparatorChar + result.Municipio;

                            if (!Directory.Exists(ImageRoute))
                            {
                                Directory.CreateDirectory(ImageRoute);
                            }

                            // Same layout as the GDI+ version: venta/Provincia/Municipio/id.jpg.
                            ImageRoute = ImageRoute + Path.DirectorySeparatorChar + result.casa.id + ".jpg";

                            // Encoding on the worker thread works only because WriteOnRawImage
                            // froze the bitmap. File.Create truncates an existing file, so a
                            // repeated id in the same place keeps the last image.
                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(ImageData));

                            using (Stream stream = File.Create(ImageRoute))
                            {
                                encoder.Save(stream);
                            }
                            guardadas++;
                        }
                        catch (Exception exc)
                        {
                            //No pasa nada si una imagen se gravizca
                            fallidas++;
                        }

                        // Counts every listing attempted, whether it was saved or failed.
                        worker.ReportProgress(++this.ProcessedElements);
                    }
                }

                // Exchange listings go through the same steps under the permuta folder.
                foreach (BusquedaPermutaResultDTO result in Permuta_Elements)
                {
                    if (result.Cumplida) continue;

                    if (result.Image_Portada_TopResolution_Raw != null)
                    {
                        string ImageRoute = string.Empty;
                        RenderTargetBitmap ImageData = null;

                        try
                        {
                            ImageData = (RenderTargetBitmap)this.Dispatcher.Invoke(new Func<RenderTargetBitmap>(() => WriteOnRawImage(result.Image_Portada_TopResolution_Raw, this.m_TVargs.TargetScreenWidth, this.m_TVargs.TargetScreenHeight, DorleVanTV.GetStringsInBusquedaResult(result, m_TVargs))));

                            ImageRoute = permuta_files + result.Provincia + Path.DirectorySeparatorChar + result.Municipio;

                            if (!Directory.Exists(ImageRoute))
                            {
                                Directory.CreateDirectory(ImageRoute);
                            }

                            ImageRoute = ImageRoute + Path.DirectorySeparatorChar + result.casa.id + ".jpg";

                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(ImageData));

                            using (Stream stream = File.Create(ImageRoute))
                            {
                                encoder.Save(stream);
                            }
                            guardadas++;
                        }
                        catch (Exception exc)
                        {
                            //No pasa nada si una imagen se gravizca
                            fallidas++;
                        }

                        worker.ReportProgress(++this.ProcessedElements);
                    }
                }
            }

            // no se completa si la carpeta no se pudo rehacer o si fallaron todas las imagenes
            this.SetSuccess(deleted && created && (guardadas > 0 || fallidas == 0));
            // The success rule is the same as in DorleVanTV: the folder must have been rebuilt
            // and, if any image was attempted, at least one must have been saved.
            worker.ReportProgress(this.ProcessedElements);
        }

        /// <summary>
        /// Forwarded with empty EventArgs, dropping the progress value.
        /// </summary>
        private void M_TVgenerator_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.ReportProgress == null) return;
            this.ReportProgress(this, new EventArgs());
        }

        [STAThread]
        private void M_TVgenerator_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // IsWorking returns to false only here, after DoWork ends normally or with an
            // exception.
            this.SetIsWorking(false);
        }

        /// <summary>
        /// Created in DoWork on this window's dispatcher thread; it is null until the first run.
        /// </summary>
        private MainWindow temporal_window = null;

        /// <summary>
        /// Must run on the dispatcher thread that owns temporal_window, and only after DoWork has
        /// created it. Returns null for null or empty bytes; otherwise it rebuilds the canvas
        /// content, lays it out at the target size and captures it into a bitmap.
        /// </summary>
        private RenderTargetBitmap WriteOnRawImage(byte[] RawImage, int ImageWidth, int ImageHeight, string[] Strings)
        {
            if (RawImage != null && RawImage.Length > 0)
            {
                // Clearing first keeps shapes from earlier calls out of this frame.
                this.temporal_window.Canvas.Children.Clear();

                Canvas grd = this.temporal_window.Canvas;
                grd.Background = new SolidColorBrush(System.Windows.Media.Colors.Orange);

                ImageBrush topimage = new ImageBrush();
                topimage.ImageSource = Utils.fromBytesToImageBrush(RawImage).ImageSource;
                topimage.AlignmentX = AlignmentX.Center;
                topimage.AlignmentY = AlignmentY.Center;
                topimage.Stretch = Stretch.Uniform;
                Rectangle rect = new Rectangle()
                {
                    Fill = System.Windows.Media.Brushes.Orange,
                    Width = 200,
                    Height = 100
                };

                Ellipse ellipse = new Ellipse()
                {
                    Fill = System.Windows.Media.Brushes.DodgerBlue,
                    Width = 100,
                    Height = 100
                };

                Canvas.SetLeft(ellipse, 150);

                grd.Children.Add(rect);
                grd.Children.Add(ellipse);

                // The canvas is given the target size directly, because RenderTargetBitmap
                // captures the element's current layout and does not lay it out itself.
                grd.Measure(new System.Windows.Size(ImageWidth, ImageHeight));
                grd.Arrange(new Rect(new System.Windows.Size(ImageWidth, ImageHeight)));

                // At 96 DPI one device-independent unit equals one pixel, so the bitmap is exactly
                // ImageWidth by ImageHeight pixels, for example 1366x768.
                RenderTargetBitmap rtb = new RenderTargetBitmap(ImageWidth, ImageHeight, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(grd);
                // Freezing makes the bitmap read-only and usable from other threads, which the
                // worker needs in order to encode it after Dispatcher.Invoke returns.
                rtb.Freeze();

                return rtb;
            }

            return null;
        }
    }
}
