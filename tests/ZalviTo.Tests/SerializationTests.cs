/*
 * Round-trips sample objects through the binary DalsanoSerializer, the hand-driven
 * VIOSSaver/VIOSLoader pair and the XML DalsanoXmlSerializer, then compares each field with a
 * freshly built copy. VIOS attributes name each field. The binary tests use VObject subclasses,
 * which hand their own content to the saver or loader, while the XML tests use plain attributed
 * classes. Writer and reader are separate instances, so type resolvers for Guid and Version are
 * registered on both sides before data moves. Temp files and folders made by a test are deleted in
 * its finally block.
 */
using System;
using System.Drawing;
using Xunit;
using ZalviTo.DalsanoSerializer;

namespace ZalviTo.Tests
{
    public class SerializationTests
    {
        /// <summary>The way a [VIOS] class hands itself to the serializer.</summary>
        public abstract class VObject : IObjectSaving
        {
            /// <summary>
            /// AutoCreate takes the saver by ref, so whatever instance it leaves in os is the one
            /// that collects the fields and is finished into the returned bytes.
            /// </summary>
            public byte[] WriteObjectBytes(VIOSSaver os) { VIOSSaver.AutoCreate(ref os); os.SaveThisContent(this); return os.Finish(true); }
            /// <summary>
            /// Fills this existing instance from the loader and returns it, so the caller passes in
            /// the object it wants populated.
            /// </summary>
            public object ReadObjectBytes(VIOSLoader ol) { ol.LoadThisContent(this); return this; }
        }

        /// <summary>
        /// VPart alone carries ObjectAccess.Random in its attribute. VRecord holds three VPart
        /// fields, one of them left null.
        /// </summary>
        [VIOS("Part", "", ObjectAccess.Random)]
        public class VPart : VObject
        {
            [VIOS("Code")] public int Code;
            [VIOS("Label")] public string Label;
        }

        [VIOS("Record")]
        public class VRecord : VObject
        {
            [VIOS("Id")] public int Id;
            [VIOS("Name")] public string Name;
            [VIOS("Big")] public long Big;
            [VIOS("Ratio")] public double Ratio;
            [VIOS("When")] public DateTime When;
            [VIOS("Where")] public Point Where;
            [VIOS("Tint")] public Color Tint;
            [VIOS("Letter")] public char Letter;
            [VIOS("Shade")] public Shade Shade;
            [VIOS("Flag")] public bool Flag;
            [VIOS("Area")] public RectangleF Area;
            [VIOS("Signed")] public sbyte[] Signed;
            [VIOS("Floats")] public float[] Floats;
            [VIOS("Nums")] public int[] Nums;
            [VIOS("Words")] public string[] Words;
            [VIOS("Part")] public VPart Part;
            /// <summary>
            /// Left null in Sample, so AssertSame checks that a null nested object comes back as
            /// null.
            /// </summary>
            [VIOS("Missing")] public VPart Missing;
            [VIOS("Spare")] public VPart Spare;
            [VIOS("Price")] public decimal Price;
        }

        [VIOS("Typed")]
        public class VTyped : VObject
        {
            /// <summary>
            /// The second attribute argument gives the stored type by short name. Count and Text
            /// use it, while Blob and Key rely on their field types, and Key is a Guid that the
            /// test writes through a registered resolver.
            /// </summary>
            [VIOS("Count", "Int32")] public int Count;
            [VIOS("Text", "String")] public string Text;
            [VIOS("Blob")] public byte[] Blob;
            [VIOS("Key")] public Guid Key;
        }

        /// <summary>Written by hand through VIOSSaver and read back in the same order, as VPAInfo does.</summary>
        public class HandMade : IObjectSaving
        {
            /// <summary>
            /// None stays null and Empty is a zero-length array, so the file shows whether null and
            /// empty arrays are told apart.
            /// </summary>
            public short[] Shorts; public ushort[] UShorts; public long[] Longs; public float[] Floats; public bool[] Flags;
            public decimal[] Money; public string[] Words; public int[] None; public int[] Empty; public System.Collections.ArrayList List;
            public byte[] WriteObjectBytes(VIOSSaver os)
            {
                // The passed saver is replaced by a new one, so the returned bytes hold only these
                // ten values.
                os = new VIOSSaver();
                os.Save(Shorts); os.Save(UShorts); os.Save(Longs); os.Save(Floats); os.Save(Flags);
                os.Save(Money); os.Save(Words); os.Save(None); os.Save(Empty); os.Save(List);
                return os.Finish();
            }
            public object ReadObjectBytes(VIOSLoader ol)
            {
                // Each value is read in the same order and with the matching typed Load call as
                // its Save above. The Save calls store no names to match on.
                Shorts = ol.Load_SHORTS(); UShorts = ol.Load_USHORTS(); Longs = ol.Load_LONGS(); Floats = ol.Load_FLOATS(); Flags = ol.Load_BOOLS();
                Money = ol.Load_DECIMALS(); Words = ol.Load_STRINGS(); None = ol.Load_INTS(); Empty = ol.Load_INTS(); List = ol.Load_ARRAYLIST();
                return this;
            }
        }

        /// <summary>
        /// High = 200 lies outside sbyte range but inside byte, so the enum's byte storage has to
        /// survive the round trip.
        /// </summary>
        public enum Shade : byte { Low, High = 200 }

        [VIOS("Kid")]
        public class XKid
        {
            [VIOS("Age")] public int Age;
            [VIOS("Nick")] public string Nick;
        }

        [VIOS("Doc")]
        public class XDoc
        {
            [VIOS("Id")] public int Id;
            [VIOS("Big")] public long Big;
            [VIOS("Small")] public sbyte Small;
            [VIOS("Wide")] public uint Wide;
            [VIOS("Signs")] public sbyte[] Signs;
            [VIOS("Ratio")] public double Ratio;
            [VIOS("Scale")] public float Scale;
            [VIOS("On")] public bool On;
            [VIOS("Name")] public string Name;
            [VIOS("When")] public DateTime When;
            [VIOS("Box")] public Rectangle Box;
            [VIOS("Tint")] public Color Tint;
            [VIOS("Shade")] public Shade Shade;
            [VIOS("Nums")] public int[] Nums;
            [VIOS("NoNums")] public int[] NoNums;
            [VIOS("Words")] public string[] Words;
            /// <summary>
            /// A 2x3 rectangular array in XSample, compared element by element after the XML trip.
            /// </summary>
            [VIOS("Grid")] public int[,] Grid;
            [VIOS("Kid")] public XKid Kid;
            [VIOS("Kids")] public XKid[] Kids;
            [VIOS("Tags")] public System.Collections.Generic.List<string> Tags;
            /// <summary>
            /// Never set, so the XML round trip must leave it null.
            /// </summary>
            [VIOS("Gone")] public string Gone;
            /// <summary>
            /// Version has no VIOS attribute. It is written only because XmlWithVersions registers
            /// a string resolver for it.
            /// </summary>
            [VIOS("Ver")] public Version Ver;
        }

        [VIOS("Odd")]
        public class XOdd
        {
            /// <summary>
            /// Uri has no resolver, so serializing XOdd throws the Unsupported type error checked
            /// below.
            /// </summary>
            [VIOS("Link")] public Uri Link;
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test in the
        /// class.
        /// </summary>
        public SerializationTests()
        {
            // DalsanoXmlSerializer's constructor turns engine exceptions off for the whole process.
            DalsanoSerializer.DalsanoSerializer.ENGINE__IGNORE_EXCEPTIONS = false;
        }

        /// <summary>
        /// Built fresh on each call, so the expected values are never touched by a serializer. The
        /// values probe edges: non-ASCII text, a long past 32 bits, 0.1 + 0.2 (not exactly 0.3 as a
        /// double, so the exact bits must survive), negative coordinates, sbyte extremes -128 and
        /// 127, an empty string inside an array, and Missing left null.
        /// </summary>
        static VRecord Sample() => new VRecord
        {
            Id = 7, Name = "žluťoučký", Big = 1L << 40, Ratio = 0.1 + 0.2, When = new DateTime(2020, 5, 9, 10, 11, 12),
            Where = new Point(-3, 4), Tint = Color.FromArgb(10, 20, 30, 40), Letter = 'Ř', Shade = Shade.High, Flag = true, Area = new RectangleF(0.5f, 1, 2, 3),
            Signed = new sbyte[] { -128, -1, 0, 127 }, Floats = new[] { 3.14159274f, -0.5f }, Nums = new int[] { 1, -2, 3 }, Words = new[] { "a", "", "c" },
            Part = new VPart { Code = 99, Label = "inner" }, Spare = new VPart { Code = -5, Label = "spare" }, Price = 12.25m
        };

        /// <summary>
        /// Tint is compared by ToArgb because Color equality also compares name and known-color
        /// state. Missing is checked only to be null on the loaded side.
        /// </summary>
        static void AssertSame(VRecord a, VRecord b)
        {
            Assert.Equal(a.Id, b.Id); Assert.Equal(a.Name, b.Name); Assert.Equal(a.Big, b.Big); Assert.Equal(a.Ratio, b.Ratio);
            Assert.Equal(a.When, b.When); Assert.Equal(a.Where, b.Where); Assert.Equal(a.Tint.ToArgb(), b.Tint.ToArgb());
            Assert.Equal(a.Letter, b.Letter); Assert.Equal(a.Shade, b.Shade); Assert.Equal(a.Flag, b.Flag); Assert.Equal(a.Area, b.Area);
            Assert.Equal(a.Signed, b.Signed); Assert.Equal(a.Floats, b.Floats); Assert.Equal(a.Nums, b.Nums); Assert.Equal(a.Words, b.Words);
            Assert.Equal(a.Part.Code, b.Part.Code); Assert.Equal(a.Part.Label, b.Part.Label); Assert.Null(b.Missing);
            Assert.Equal(a.Spare.Code, b.Spare.Code); Assert.Equal(a.Spare.Label, b.Spare.Label); Assert.Equal(a.Price, b.Price);
        }

        /// <summary>
        /// Writes and reads with the same access mode, and both true and false must reproduce
        /// Sample exactly.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BinaryRoundTrip(bool randomAccess)
        {
            var ser = new DalsanoSerializer.DalsanoSerializer(randomAccess);
            Assert.True(ser.Serialize(Sample()));
            var back = new VRecord();
            // A second serializer does the reading, so the load cannot lean on the writing
            // instance's state.
            new DalsanoSerializer.DalsanoSerializer(randomAccess).Deserialize(ser.GetData(), back);
            AssertSame(Sample(), back);
        }

        [Fact]
        public void ShortTypeNamesLongLengthsAndOwnResolversRoundTrip()
        {
            // Text's 40000 characters exceed 32767 and Blob's 70000 bytes exceed 65535, so both
            // lengths need more than 16 bits. The last blob byte is set to 9 so that a truncated
            // blob would show.
            var data = new VTyped { Count = 12, Text = new string('x', 40000), Blob = new byte[70000], Key = Guid.NewGuid() };
            data.Blob[69999] = 9;
            // The Guid resolver writes the Guid's 16 bytes as a byte array, and the loader
            // rebuilds it from Load_BYTES, so the two must stay symmetric.
            OwnObjectSaver save = (os, o) => os.Save(((Guid)o).ToByteArray());
            OwnObjectLoader load = ol => new Guid(ol.Load_BYTES());
            var ser = new DalsanoSerializer.DalsanoSerializer(false);
            Assert.True(ser.AddObjectResolver(typeof(Guid), save, load));
            // Registering the same type a second time returns false.
            Assert.False(ser.AddObjectResolver(typeof(Guid), save, load));
            ser.Serialize(data);
            var reader = new DalsanoSerializer.DalsanoSerializer(false);
            // Resolvers belong to one serializer instance, so the reader registers the same pair
            // before Deserialize.
            reader.AddObjectResolver(typeof(Guid), save, load);
            var back = (VTyped)reader.Deserialize(ser.GetData(), new VTyped());
            Assert.Equal(12, back.Count);
            Assert.Equal(40000, back.Text.Length);
            // Checks the array length header on its own: 40000 encoded by CreateArrayHeader and
            // decoded from offset 0 comes back unchanged.
            Assert.Equal(40000, VIOSLoader.ReadArrayHeader(VIOSSaver.CreateArrayHeader(40000), 0));
            Assert.Equal(data.Blob, back.Blob);
            Assert.Equal(data.Key, back.Key);
        }

        [Fact]
        public void DataWithoutMemberTableLoadsInRandomAccessMode()
        {
            // Data written with randomAccess false must still load into a reader set to true.
            var ser = new DalsanoSerializer.DalsanoSerializer(false);
            ser.Serialize(Sample());
            var back = new VRecord();
            new DalsanoSerializer.DalsanoSerializer(true).Deserialize(ser.GetData(), back);
            AssertSame(Sample(), back);
        }

        [Fact]
        public void SavedFileLoadsBack()
        {
            string file = System.IO.Path.GetTempFileName();
            try
            {
                var hand = new HandMade
                {
                    Shorts = new short[] { -300, 300 }, UShorts = new ushort[] { 65535 }, Longs = new[] { long.MinValue }, Floats = new[] { 1.5f },
                    Flags = new[] { true, false }, Money = new[] { 12.25m }, Words = new[] { "x", null }, Empty = new int[0],
                    List = new System.Collections.ArrayList { 1, "b" }
                };
                // An empty string from SaveFile counts as success here.
                Assert.Equal("", VIOSSaver.SaveFile(file, hand));
                // The loader is opened straight on the file and handed to ReadObjectBytes, without
                // going through DalsanoSerializer.
                var got = (HandMade)new HandMade().ReadObjectBytes(new VIOSLoader(file));
                Assert.Equal(hand.Shorts, got.Shorts); Assert.Equal(hand.UShorts, got.UShorts); Assert.Equal(hand.Longs, got.Longs);
                Assert.Equal(hand.Floats, got.Floats); Assert.Equal(hand.Flags, got.Flags); Assert.Equal(hand.Money, got.Money);
                Assert.Equal(hand.Words, got.Words); Assert.Null(got.None); Assert.Empty(got.Empty);
                // The ArrayList's int 1 comes back as the string "1", while "b" stays "b".
                Assert.Equal(new object[] { "1", "b" }, got.List.ToArray());
            }
            finally { System.IO.File.Delete(file); }
        }

        /// <summary>
        /// Name mixes XML markup characters with a non-ASCII letter, so escaping is exercised. Wide
        /// is uint.MaxValue, NoNums is empty, Gone is left null and Ver needs the Version resolver.
        /// </summary>
        static XDoc XSample() => new XDoc
        {
            Id = -4, Big = 1L << 40, Small = -5, Wide = uint.MaxValue, Signs = new sbyte[] { -1, 2 }, Ratio = 0.1 + 0.2, Scale = 2.5f,
            On = true, Name = "a <b> & č", When = new DateTime(2021, 1, 2, 3, 4, 5),
            Box = new Rectangle(1, 2, 30, 40), Tint = Color.FromArgb(1, 2, 3, 4), Shade = Shade.High, Nums = new[] { 5, -6 }, NoNums = new int[0],
            Words = new[] { "x", "y z" }, Grid = new[,] { { 1, 2, 3 }, { 4, 5, 6 } }, Kid = new XKid { Age = 3, Nick = "k" },
            Kids = new[] { new XKid { Age = 1, Nick = "p" }, new XKid { Age = 2, Nick = "q" } },
            Tags = new System.Collections.Generic.List<string> { "t1", "t2" }, Ver = new Version(1, 2, 3)
        };

        /// <summary>
        /// Each call returns a new serializer whose Version resolver writes ToString() and parses
        /// the text back with the Version constructor, so writer and reader share the same mapping.
        /// </summary>
        static DalsanoXmlSerializer XmlWithVersions()
        {
            var x = new DalsanoXmlSerializer();
            x.AddObjectResolver(typeof(Version), o => o.ToString(), s => new Version(s));
            return x;
        }

        [Fact]
        public void XmlRoundTrip()
        {
            // Serializes with one instance and deserializes with another, then checks every field.
            string xml = XmlWithVersions().Serialize(XSample());
            var b = new XDoc();
            Assert.True(XmlWithVersions().Deserialize(xml, b));
            var a = XSample();
            Assert.Equal(a.Id, b.Id); Assert.Equal(a.Big, b.Big); Assert.Equal(a.Small, b.Small); Assert.Equal(a.Wide, b.Wide); Assert.Equal(a.Signs, b.Signs);
            Assert.Equal(a.Ratio, b.Ratio); Assert.Equal(a.Scale, b.Scale);
            Assert.Equal(a.On, b.On); Assert.Equal(a.Name, b.Name); Assert.Equal(a.When, b.When); Assert.Equal(a.Box, b.Box);
            Assert.Equal(a.Tint.ToArgb(), b.Tint.ToArgb()); Assert.Equal(a.Shade, b.Shade); Assert.Equal(a.Nums, b.Nums);
            Assert.Empty(b.NoNums); Assert.Equal(a.Words, b.Words); Assert.Equal(a.Grid, b.Grid);
            Assert.Equal(3, b.Kid.Age); Assert.Equal("k", b.Kid.Nick);
            Assert.Equal(new[] { "p", "q" }, Array.ConvertAll(b.Kids, k => k.Nick));
            Assert.Equal(a.Tags, b.Tags); Assert.Null(b.Gone); Assert.Equal(a.Ver, b.Ver);
            // Parses the produced XML and requires exactly one Ver element directly under the
            // root, so the resolver's string is written once as its own element.
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            Assert.Equal(1, doc.DocumentElement.SelectNodes("Ver").Count);
        }

        [Fact]
        public void XmlPackedAndFiledFormsLoadBack()
        {
            // Serialize keeps its result inside x, so the save and Get calls below all export that
            // one document.
            var x = XmlWithVersions();
            x.Serialize(XSample());
            string xmlFile = System.IO.Path.GetTempFileName(), binFile = System.IO.Path.GetTempFileName(), linesFile = System.IO.Path.GetTempFileName();
            try
            {
                Assert.True(x.SaveXml(xmlFile));
                Assert.True(x.SaveBinary(binFile));
                // Puts a line break and a tab between each pair of adjacent tags, so the reader
                // has to accept whitespace between elements.
                Assert.True(NLFiles.SaveFile(linesFile, x.GetXml(true).Replace("><", ">\r\n\t<")));
                // Six ways to load the same data: plain and zipped strings, three files, and a
                // last call that passes null with typeof(XDoc) so the serializer creates the
                // object itself.
                foreach (Func<DalsanoXmlSerializer, bool> load in new Func<DalsanoXmlSerializer, bool>[] {
                    r => r.Deserialize(x.GetXml(false), new XDoc()), r => r.Deserialize(x.GetXmlZipped(), new XDoc()),
                    r => r.DeserializeFile(xmlFile, new XDoc()), r => r.DeserializeFile(binFile, new XDoc()), r => r.DeserializeFile(linesFile, new XDoc()),
                    r => r.Deserialize(x.GetXml(true), null, typeof(XDoc)) })
                {
                    // Each load gets a fresh serializer with its own resolver, and the loaded
                    // object is read from ResultObject.
                    var r = XmlWithVersions();
                    Assert.True(load(r));
                    var d = (XDoc)r.ResultObject;
                    Assert.Equal(1L << 40, d.Big); Assert.Equal("a <b> & č", d.Name); Assert.Equal(new Version(1, 2, 3), d.Ver);
                }
            }
            finally { System.IO.File.Delete(xmlFile); System.IO.File.Delete(binFile); System.IO.File.Delete(linesFile); }
        }

        [Fact]
        public void XmlRefusesUnsupportedFieldsAndLoadsWhatAForeignDocumentHas()
        {
            var x = XmlWithVersions();
            // Serialize throws a plain Exception whose message names the unsupported type.
            var ex = Assert.Throws<Exception>(() => x.Serialize(new XOdd { Link = new Uri("http://localhost/") }));
            Assert.Contains("Unsupported type", ex.Message);
            // The same instance still serializes after that failure.
            Assert.NotNull(x.Serialize(XSample()));
            var other = new DalsanoXmlSerializer();
            // other has no Version resolver. The log it keeps afterwards mentions GetClassName.
            Assert.ThrowsAny<Exception>(() => other.Serialize(new Version(1, 0)));
            Assert.Contains("GetClassName", other.GetSerializedLog());
            // The log of x, read after its successful call, reports zero errors.
            Assert.Contains("Errors: 0", x.GetSerializedLog());
            var d = new XDoc { Name = "kept" };
            // A document whose root is not Doc still loads. Id and Tags are filled from matching
            // elements, with ARI elements as list items, and Name, absent from the XML, keeps its
            // earlier value.
            Assert.True(new DalsanoXmlSerializer().Deserialize("<Other><Id>5</Id><Tags><ARI>z</ARI></Tags></Other>", d));
            Assert.Equal(5, d.Id); Assert.Equal("kept", d.Name); Assert.Equal(new[] { "z" }, d.Tags);
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            try
            {
                // Detailed logging into a temporary folder must not change the result. The folder
                // is removed with its contents afterwards.
                var logged = new DalsanoXmlSerializer { SET_LogDetail = true, SET_LogFolder = dir };
                Assert.True(logged.Deserialize("<Other><Id>6</Id></Other>", d));
                Assert.Equal(6, d.Id);
            }
            finally { System.IO.Directory.Delete(dir, true); }
        }

        [VIOS("Exact")]
        public class XExact
        {
            [VIOS("Pi")] public float Pi;
            [VIOS("Huge")] public ulong Huge;
            [VIOS("Huges")] public ulong[] Huges;
            [VIOS("Spot")] public PointF Spot;
            [VIOS("Span")] public SizeF Span;
            [VIOS("Floats")] public float[] Floats;
            [VIOS("FloatGrid")] public float[,] FloatGrid;
            [VIOS("SignGrid")] public sbyte[,] SignGrid;
        }

        [Fact]
        public void XmlFileInUtf8KeepsFloatsUnsignedLongsAndSignedGrids()
        {
            // The values expose lossy text forms: Pi as the float nearest pi, ulong.MaxValue and
            // 1UL << 63 beyond long range, and float and sbyte grids with negative entries.
            var a = new XExact
            {
                Pi = 3.14159274f, Huge = ulong.MaxValue, Huges = new[] { 1UL << 63, 2UL }, Spot = new PointF(12.5f, -0.25f), Span = new SizeF(0.5f, 7.75f),
                Floats = new[] { 1.5f, -2.25f }, FloatGrid = new[,] { { 0.5f, 1 }, { -1.5f, 2 } }, SignGrid = new sbyte[,] { { -1, 2 }, { 3, -4 } }
            };
            string file = System.IO.Path.GetTempFileName();
            try
            {
                var x = new DalsanoXmlSerializer();
                x.Serialize(a);
                // Saved with an explicit UTF8 encoding, then read back from the file by a new
                // serializer.
                Assert.True(x.SaveXml(file, System.Text.Encoding.UTF8));
                var b = new XExact();
                Assert.True(new DalsanoXmlSerializer().DeserializeFile(file, b));
                Assert.Equal(a.Pi, b.Pi); Assert.Equal(a.Huge, b.Huge); Assert.Equal(a.Huges, b.Huges); Assert.Equal(a.Spot, b.Spot); Assert.Equal(a.Span, b.Span);
                Assert.Equal(a.Floats, b.Floats); Assert.Equal(a.FloatGrid, b.FloatGrid); Assert.Equal(a.SignGrid, b.SignGrid);
                // Both serializers report float[] as supported, and the XML one also reports
                // float[,].
                Assert.True(DalsanoSerializer.DalsanoSerializer.IsSupportedType(typeof(float[])));
                Assert.True(DalsanoXmlSerializer.IsSupportedType(typeof(float[])) && DalsanoXmlSerializer.IsSupportedType(typeof(float[,])));
            }
            finally { System.IO.File.Delete(file); }
        }
    }
}
