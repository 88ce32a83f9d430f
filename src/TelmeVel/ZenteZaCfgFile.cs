/*
 * Holds the texts, three images, two colour values and a string array of an installer
 * configuration, and persists them with the VIOS serializer. The constructor loads from a file
 * when it is given a path, and Save writes through VIOSSaver.SaveFile. WriteObjectBytes and
 * ReadObjectBytes must list the fields in the same order and with the same types, because
 * ReadObjectBytes reads values purely by position.
 */
using System;
using System.Windows.Forms;

using ZalviTo;
using ZalviTo.DalsanoSerializer;
using ZalviTo.TelmeVel;

namespace ZalviTo.TelmeVel
{
    ///<summary>
    /// Třída pro uložení instalačního souboru
    ///</summary>
    [Serializable]
    public class ZenteZaCfgFile : IObjectSaving
    {
        ///<summary>
        /// Konštruktor, pokud je LoadFile <> null tak se načtou data ze souboru
        ///</summary>
        public ZenteZaCfgFile(string loadFile = null)
        {
            if (!string.IsNullOrEmpty(loadFile))
            {
                // The loader is created with no target object; ReadObjectBytes then fills this
                // instance directly.
                VIOSLoader open = new VIOSLoader(loadFile, (IObjectSaving)null);
                this.ReadObjectBytes(open);
            }
        }

        ///<summary>
        /// Uloží
        ///</summary>
        public string Save(string fileName)
        {
            // A null or empty name returns the text "Not saved!" without writing anything.
            // Otherwise the string from SaveFile is passed back.
            if (string.IsNullOrEmpty(fileName)) return "Not saved!";
            return VIOSSaver.SaveFile(fileName, this, true);
        }

        public string AppName;
        public string Title;
        public string Title2;
        public string TitleWorking;
        public string TextLicense;
        public string TextLicense2;
        public string TextLicense3;
        public byte[] ImageLogo;
        public byte[] ImagePicture;
        public byte[] ImageBackground;
        public int ColorFore;
        public int ColorBack;
        public string[] Data;

        //// INTERFACE IObjectSaving

        public byte[] WriteObjectBytes(VIOSSaver os = null)
        {
            // Any saver passed in is discarded and a fresh one is used, so the result holds only
            // this object's fields.
            os = new VIOSSaver(null, null);

            os.Save(this.AppName);
            os.Save(this.Title);
            os.Save(this.Title2);
            os.Save(this.TitleWorking);
            os.Save(this.TextLicense);
            os.Save(this.TextLicense2);
            os.Save(this.TextLicense3);
            os.Save(this.ImageLogo);
            os.Save(this.ImagePicture);
            os.Save(this.ImageBackground);
            os.Save(this.ColorFore);
            os.Save(this.ColorBack);
            os.Save(this.Data);

            return os.Finish(true);
        }

        public object ReadObjectBytes(VIOSLoader ol)
        {
            // Reads seven strings, three byte arrays, two ints and a string array, exactly in
            // write order. Reordering either side shifts every later field.
            this.AppName = ol.Load_STRING();
            this.Title = ol.Load_STRING();
            this.Title2 = ol.Load_STRING();
            this.TitleWorking = ol.Load_STRING();
            this.TextLicense = ol.Load_STRING();
            this.TextLicense2 = ol.Load_STRING();
            this.TextLicense3 = ol.Load_STRING();
            this.ImageLogo = ol.Load_BYTES();
            this.ImagePicture = ol.Load_BYTES();
            this.ImageBackground = ol.Load_BYTES();
            this.ColorFore = ol.Load_INT();
            this.ColorBack = ol.Load_INT();
            this.Data = ol.Load_STRINGS();

            return this;
        }
    }
}
