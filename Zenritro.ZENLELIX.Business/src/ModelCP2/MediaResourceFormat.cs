using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Typ obecného multimediálního formátu.
    /// </summary>
    [Serializable]
    public enum MediaResourceFormat
    {
        /// <summary>
        /// Neznámý multimediální formát.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Obrazový formát JPEG.
        /// </summary>
        Jpeg = 1,

        /// <summary>
        /// Obrazový formát PNG.
        /// </summary>
        Png = 2,

        /// <summary>
        /// Obrazový formát GIF.
        /// </summary>
        Gif = 3,

        /// <summary>
        /// Audio formát Mp3.
        /// </summary>
        Mp3 = 4,

        /// <summary>
        /// Audio formát Wav.
        /// </summary>
        Wav = 5,

        /// <summary>
        /// Video formát Avi.
        /// </summary>
        Avi = 6,

        /// <summary>
        /// Video formát Mp4.
        /// </summary>
        Mp4 = 7,

        /// <summary>
        /// Jiný typ multimédií.
        /// </summary>
        Other = 8,
        /// <summary>
        /// Formats of embedded content: Flash, Silverlight, HTML, JavaScript and PDF.
        /// </summary>
        Flash = 9,
        SilverLight = 10,
        HTML = 11,
        JS = 12,
        PDF = 13
    }
}
