/*
 * Bundles the Casa, Venta, Renta, Permuta and Contacto records with image brushes, raw image bytes
 * and image paths so they travel as one object. Each field stays null until set.
 */
using System;
using System.Windows.Media;
using SolraRix.Model.DTO;

namespace SolraRix.Connection
{
    public class DownUpLoadDTO
    {
        //Object Initialization
        public CasaDTO casa = null;
        public VentaDTO venta = null;
        public RentaDTO renta = null;
        public PermutaDTO permuta = null;
        public ContactoDTO contacto = null;
        public ImageBrush[] images = null;
        public byte[][] images_file_data = null;
        public string[] images_path = null;
        public string contacto_photo_path = null;
    }
}
