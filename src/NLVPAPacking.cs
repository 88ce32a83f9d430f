using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using ZalviTo.VPA;

namespace ZalviTo
{
    /// <summary> Zapouzdrovani dat do .PAK souboru </summary>
    /// <remarks> vytvoreno : 2014/03/09 </remarks>
    public class NLVPAPacking
    {
        #region PACK

        /// <summary> posledni hlaseni chyba </summary>
        public static string LastException = string.Empty;
        /// <summary> Specialni priloha ke koncum souboru </summary>
        public static string ExtPacked = string.Empty;

        /// <summary> Pokud TRUE tak se pri pridavani souboru VSECHNA data komprimuji pomoci NLZip </summary>
        public static bool UseZipAlways = false;

        private const string VPA_VERSION = "VPA 6.0";
        internal const string VPA_data_block = "VPA_DATABLOCK";

        private string rootPath;
        private string filePack;
        private FileStream fsData;
        private List<VPAPackItem> headFile;
        private bool use_original_names;
        private string passw = string.Empty;

        /// <summary> Zabali obrazky a dalsi data do PAK souboru </summary>
        /// <param name="rootPath"> slozka, ktera se bude zabalovat </param>
        /// <param name="file"> PACK soubor, ktery vznikne </param>
        /// <param name="passw"> heslo ke kazdemu souboru (v RAW mode se to nevyuziva) </param>
        /// <param name="useOriginalFileNames"> priznak, zda pouzit pvodni jmena souboru </param>
        public NLVPAPacking( string rootPath, string file, string passw = null, bool useOriginalFileNames = false )
        {
            // The root is lowercased to match file names, which AddFile also lowercases unless
            // original names are requested.
            this.rootPath = rootPath.ToLower();
            this.use_original_names = useOriginalFileNames;

            // ExtPacked is appended only when the name does not already end with it, compared
            // case-insensitively.
            if ( !string.IsNullOrEmpty( ExtPacked ) && !file.ToLower().EndsWith( ExtPacked.ToLower() ) )
                file = NLTexts.AddFileExt( file, ExtPacked );

            this.filePack = file;
            this.passw = passw;

            // Any old pack is removed and errors are ignored. The stream stays open until
            // FinishPacking, so every Add call must come before that.
            try { File.Delete( filePack ); }
            catch { }
            fsData = new FileStream( filePack, FileMode.Create, FileAccess.Write );

            headFile = new List<VPAPackItem>();
        }

        public override string ToString()
        {
            return string.Format( "ROOT=[{0}], FILE=[{1}]", rootPath, filePack );
        }


        /// <summary> Nastavi nove heslo pro prihodne vkladane subabjekty </summary>
        public void SetPassword( string passw )
        {
            this.passw = passw;
        }


        /// <summary> Na konec celeho obalu pripoji hlavickovy soubor se strukturou </summary>
        public void FinishPacking()
        {
            // pripoji head zaznam
            var head = new VPAPackHeader( headFile, passw );
            // The header gets the password in effect at this moment, which is the last one given
            // to SetPassword.
            byte[] headBin = head.WriteObjectBytes( null );
            // Layout: [data blocks][header][VPA_DATABLOCK marker][VPAInfo]. With files of 100 and
            // 250 bytes, DataLength is 350 and the header starts at offset 350.
            long head_begin_bin_pos = fsData.Length;
            long head_length_bin = headBin.Length;

            // zapise primo do souboru z bytes
            for ( int i = 0; i < headBin.Length; i++ )
            {
                fsData.WriteByte( headBin[ i ] );
            }

            // pripoji identifikaci bloku VPA_data_block, po nem nasleduje info blok = VPAInfo
            byte[] bytes = getBytesFromStr( VPA_data_block );
            fsData.Write( bytes, 0, bytes.Length );

            // naveze posledni info blok o delkach dat a hlavicky
            var info = new VPAInfo
            {
                DataLength = head_begin_bin_pos,
                HeadLength = head_length_bin,
                UserInfo = string.Empty,
                OtherData = new ArrayList()
            };

            info.OtherData.Add( string.Format( "PAK ({0}) create time: {1}", VPA_VERSION, DateTime.Now.ToString() ) );

            byte[] infoBytes = info.WriteObjectBytes( null );
            for ( int i = 0; i < infoBytes.Length; i++ )
                fsData.WriteByte( infoBytes[ i ] );

            // After Close, further Add calls fail because the stream is closed.
            fsData.Close();
        }

        #region ADD Files

        /// <summary> Prida jeden soubor o absolutni ceste na konec balicku </summary>
        /// <param name="fileName"> absolutni soubor pro zabaleni </param>
        public bool AddFile( string fileName )
        {
            return AddFile( fileName, false, false );
        }


        /// <summary> Prida jeden soubor o absolutni ceste na konec balicku </summary>
        /// <param name="fileName"> absolutni soubor pro zabaleni </param>
        /// <param name="useZipCompression"> priznak, zda pouzit zip komprimaci </param>
        /// <param name="useOriginalFileNames"> priznak, zda pouzit pvodni jmena souboru </param>
        public bool AddFile( string fileName, bool useZipCompression, bool useOriginalFileNames = false )
        {
            if ( !useOriginalFileNames ) fileName = fileName.ToLower();

            var fs = new FileStream( fileName, FileMode.Open, FileAccess.Read );

            // Sizes and offsets are kept as int, so each entry and the whole pack must stay below
            // 2 GiB.
            int fsLen = ( int )fs.Length;
            int offset = ( int )fsData.Position;
            byte[] fileBytes = new byte[ fsLen ];

            fs.Read( fileBytes, 0, fsLen );
            bool wasUsed = useZipCompression || UseZipAlways;

            if ( wasUsed )
            {
                byte[] zipBytes = NLZip.PackingBytes( fileBytes );
                // Compressed bytes are kept only when smaller, unless UseZipAlways forces them
                // even when larger. wasUsed records which form was written.
                if ( zipBytes.Length >= fsLen && !UseZipAlways )
                    wasUsed = false;
                else
                {
                    fileBytes = zipBytes;
                    fsLen = zipBytes.Length;
                }
            }

            this.fsData.Write( fileBytes, 0, fsLen );
            fs.Close();

            // PAK head + data
            string plnFN = fileName;
            // The stored name is relative to rootPath. With root c:\data, c:\data\img\a.png
            // becomes img\a.png once the leading separator is dropped.
            fileName = NLTexts.ReplaceNoCaseSensitive( fileName, rootPath, "" );
            if ( fileName.StartsWith( "\\" ) || fileName.StartsWith( "/" ) ) fileName = fileName.Remove( 0, 1 );

            var item = new VPAPackItem( fileName, plnFN, true );

            item.fileSize = fsLen;
            item.fileStart = offset;
            item.use_zip_compression = wasUsed;
            item.SetFileAdded( DateTime.Now );

            headFile.Add( item );
            return true;
        }


        /// <summary> Prida jeden soubor z pameti s jeho infem </summary>
        /// <param name="vfi"> informace o souboru ci objektu v pameti </param>
        /// <param name="ms"> Memory stream - v nem je poze binarni data </param>
        /// <param name="useZipCompression"> pokud true tak data zipuju a uznu tu zipovanou verzi pokud bude mensi </param>
        public bool AddFileFromMemory( VPAFileInfo vfi, MemoryStream ms, bool useZipCompression = false )
        {
            if ( vfi == VPAFileInfo.Empty ) return false;

            int fsLen = ( int )ms.Length;
            int offset = ( int )fsData.Position;

            if ( useZipCompression )
            {
                // When the compressed form is kept, the caller's stream is closed and replaced.
                // Otherwise the caller's stream stays open.
                byte[] zipBytes = NLZip.Packing( ms );
                if ( zipBytes.Length >= fsLen ) useZipCompression = false;
                else
                {
                    ms.Close();
                    ms.Dispose();
                    ms = new MemoryStream( zipBytes );
                    fsLen = ( int )ms.Length;
                }
            }

            byte[] buffer = new byte[ fsLen ];
            // The stream is rewound because the caller may have left its position at the end.
            ms.Position = 0;
            ms.Read( buffer, 0, fsLen );
            this.fsData.Write( buffer, 0, fsLen );

            // PAK head + data
            var item = new VPAPackItem( vfi.FileName, string.Empty, false );

            item.use_zip_compression = useZipCompression;
            item.fileSize = fsLen;
            item.fileStart = offset;

            item.fileInfo.FileAccessed = vfi.FileAccessed;
            item.fileInfo.FileAdded = vfi.FileAdded;
            item.fileInfo.FileAttrib = vfi.FileAttrib;
            item.fileInfo.FileCreated = vfi.FileCreated;
            item.fileInfo.FileData = vfi.FileData;
            item.fileInfo.FileModified = vfi.FileModified;
            item.fileInfo.FileSpecInfo = vfi.FileSpecInfo;
            // FileSize records the stored length, which is the compressed size when compression
            // was kept.
            item.fileInfo.FileSize = fsLen;

            item.fileInfo.FileName = vfi.FileName;
            item.fileInfo.FileFolder = vfi.FileFolder;
            item.SetFileAdded( DateTime.Now );

            headFile.Add( item );
            return true;
        }


        /// <summary> Pokusi se pridat jeden soubor z druheho pacaku </summary>
        /// <param name="loader"> pacak </param>
        /// <param name="fileName"> soubor, ktery se bude </param>
        /// <param name="useZipCompression"> priznak, zda pouzit zip komprimaci </param>
        /// <returns> vraci TRUE pokud se to povedlo </returns>
        public bool AddFileFromPAK( NLVPALoader loader, string fileName, bool useZipCompression = false )
        {
            if ( loader == null ) return false;
            fileName = fileName.ToLower();

            var orgVfi = loader.GetPakDetailFile( fileName );
            if ( orgVfi == VPAFileInfo.Empty ) return false;
            var ms = loader.LoadFile( fileName, false );

            int fsLen = ( int )ms.Length;
            int offset = ( int )fsData.Position;

            if ( useZipCompression )
            {
                byte[] zipBytes = NLZip.Packing( ms );
                if ( zipBytes.Length >= fsLen ) useZipCompression = false;
                else
                {
                    ms.Close();
                    ms.Dispose();
                    ms = new MemoryStream( zipBytes );
                    fsLen = ( int )ms.Length;
                }
            }

            byte[] buffer = new byte[ fsLen ];
            ms.Position = 0;
            ms.Read( buffer, 0, fsLen );
            this.fsData.Write( buffer, 0, fsLen );

            // PAK head + data
            var item = new VPAPackItem( fileName, fileName, false );

            item.use_zip_compression = useZipCompression;
            item._realNameFull = VPAPackHeader.MyCrypting( fileName );
            item.fileSize = fsLen;
            item.fileStart = offset;

            item.fileInfo.FileAccessed = orgVfi.FileAccessed;
            item.fileInfo.FileAdded = orgVfi.FileAdded;
            item.fileInfo.FileAttrib = orgVfi.FileAttrib;
            item.fileInfo.FileCreated = orgVfi.FileCreated;
            item.fileInfo.FileData = orgVfi.FileData;
            item.fileInfo.FileModified = orgVfi.FileModified;
            item.fileInfo.FileSpecInfo = orgVfi.FileSpecInfo;
            item.fileInfo.FileSize = fsLen;

            item.fileInfo.FileName = fileName;
            item.fileInfo.FileFolder = NLTexts.GetOnlyPath( fileName );
            item.SetFileAdded( DateTime.Now );

            headFile.Add( item );
            return true;
        }

        #endregion Files

        #region ADD Objects

        /// <summary> Prida jeden objekt (obrazek nebo jine data) na konec balicku </summary>
        /// <param name="id"> ID nebo nazev pro objekt, ktery se bude zabalovat </param>
        /// <param name="data"> data, ktera se naVerejnosti serializuji a ulozi </param>
        /// <param name="useZipCompression"> priznak, zda pouzit zip komprimaci </param>
        [Obsolete( "WARNING: muze vest k nebezpecne serializaci objektu !" )]
        public bool AddObject( string id, object data, bool useZipCompression = false )
        {
            var strm = NLVPALoader.SaveBinaryStream( data );

            int fsLen = ( int )strm.Length;
            int offset = ( int )fsData.Position;

            if ( useZipCompression )
            {
                byte[] zipBytes = NLZip.Packing( strm );
                if ( zipBytes.Length >= fsLen ) useZipCompression = false;
                else
                {
                    strm.Close();
                    strm.Dispose();
                    strm = new MemoryStream( zipBytes );
                    fsLen = ( int )strm.Length;
                }
            }

            byte[] buffer = new byte[ fsLen ];
            strm.Position = 0;
            strm.Read( buffer, 0, fsLen );
            this.fsData.Write( buffer, 0, fsLen );

            // PAK head + data
            var item = new VPAPackItem( id, string.Empty, true );

            item.use_zip_compression = useZipCompression;
            item.fileSize = fsLen;
            item.fileStart = offset;
            item.SetFileAdded( DateTime.Now );

            headFile.Add( item );
            return true;
        }


        /// <summary> Prida jeden pole bajtu na konec balicku </summary>
        /// <param name="id"> ID nebo nazev pro objekt, ktery se bude zabalovat </param>
        /// <param name="data"> data, ktera se naVerejnosti serializuji a ulozi </param>
        /// <param name="useZipCompression"> priznak, zda pouzit zip komprimaci </param>
        public bool AddBytes( string id, byte[] data, bool useZipCompression = false )
        {
            // Null is rejected, while an empty array still adds a zero-length entry.
            if ( data == null ) return false;

            int fsLen = data.Length;
            int offset = ( int )fsData.Position;

            if ( useZipCompression )
            {
                byte[] zipBytes = NLZip.PackingBytes( data );
                // Only AddFile consults UseZipAlways, so here compressed bytes are kept only when
                // they are smaller.
                if ( zipBytes.Length >= fsLen ) useZipCompression = false;
                else
                {
                    data = zipBytes;
                    fsLen = data.Length;
                }
            }

            fsData.Write( data, 0, fsLen );

            // PAK head + data
            var item = new VPAPackItem( id, string.Empty, true );

            item.use_zip_compression = useZipCompression;
            item.fileSize = fsLen;
            item.fileStart = offset;
            item.SetFileAdded( DateTime.Now );

            headFile.Add( item );
            return true;
        }

        #endregion Objects

        #endregion PACK

        #region tools

        internal static byte[] getBytesFromStr( string str )
        {
            if ( str == null ) return null;

            // The buffer holds exactly one byte per character, and GetBytes throws if the Default
            // encoding needs more bytes than that.
            byte[] data = new byte[ str.Length ];
            Encoding.Default.GetBytes( str, 0, str.Length, data, 0 );
            return data;
        }


        internal static MemoryStream getMemStream( object obj )
        {
            var strm = new MemoryStream();
            // Simple assembly style writes assembly names without version details.
            var bf = new BinaryFormatter
            {
                AssemblyFormat = FormatterAssemblyStyle.Simple
            };

            bf.Serialize( strm, obj );
            strm.Position = 0;
            return strm;
        }


        internal static object setMemStream( MemoryStream strm )
        {
            if ( strm == null ) return null;
            // The stream is rewound before reading and closed afterwards, so the caller cannot
            // reuse it.
            strm.Position = 0;

            var bf = new BinaryFormatter
            {
                FilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low
            };

            object obj = bf.Deserialize( strm );
            strm.Close();

            return obj;
        }

        #endregion
    }
}
