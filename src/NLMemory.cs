namespace ZalviTo
{
	using ZalviTo;
	using System;
	using System.IO;


	/// <summary>
	/// Helper class for memory and memory streaming functions.
	/// </summary>
	public class NLMemory
	{
		/// <summary>
		/// Returns bytes size for simple type
		/// or 0 when type is not recognized.
		/// </summary>
		/// <param name="type">Value type.</param>
		/// <returns>Size of value type in bytes.</returns>
		public static int GetSizeOf( Type type )
		{
			if( type == null )
				return 0;
			switch( Type.GetTypeCode( type ) )
			{
				case TypeCode.Boolean:		return sizeof(Boolean);
				case TypeCode.Byte:			return sizeof(Byte);
				// DateTime is stored as a 64-bit value.
				case TypeCode.DateTime:		return sizeof(Int64);
				case TypeCode.Decimal:		return sizeof(Decimal);
				case TypeCode.Double:		return sizeof(Double);
				case TypeCode.Char:			return sizeof(Char);
				case TypeCode.Int16:		return sizeof(Int16);
				case TypeCode.Int32:		return sizeof(Int32);
				case TypeCode.Int64:		return sizeof(Int64);
				case TypeCode.SByte:		return sizeof(SByte);
				case TypeCode.Single:		return sizeof(Single);
				case TypeCode.UInt16:		return sizeof(UInt16);
				case TypeCode.UInt32:		return sizeof(UInt32);
				case TypeCode.UInt64:		return sizeof(UInt64);
				default: return 0;
			}
		}

		/// <summary>
		/// Appends one MemoryStream to another one.
		/// If myStream parametr is null, new instance of MemoryStream is created, data are copied
		/// and true is returned.
		/// </summary>
		/// <param name="myStream">Destination memory layer.</param>
		/// <param name="add_buffer">New data to append.</param>
		/// <returns>True, when new data are added and false when adding data stream is empty</returns>
		public static bool AppendToMemoryStream( ref MemoryStream myStream, byte[] add_buffer )
		{
			// use new stream
			if( myStream == null )
				myStream = new MemoryStream();
			// no data
			if( add_buffer == null || add_buffer.Length == 0 )
				return false;
			// extract all old data
			Byte[] mem_data = MemStreamToBytes( myStream, true );
			// Appending copies the whole existing stream into a new array and replaces the stream.
			// For example, 10 existing bytes plus 4 new ones gives a new 14-byte stream.
			int org_len = mem_data.Length;
			// append new data
			Array.Resize<byte>( ref mem_data, mem_data.Length + add_buffer.Length );
			Array.Copy( add_buffer, 0, mem_data, org_len, add_buffer.Length );

			// close old stream
			myStream.Close();
			// The caller's old instance is disposed and the ref is pointed at the new stream, so
			// other references to the old stream must not be used afterwards.
			myStream.Dispose();
			// create new one
			myStream = new MemoryStream( mem_data );
			return true;
		}

		/// <summary>
		/// Appends one MemoryStream to another one.
		/// If myStream parametr is null, new instance of MemoryStream is created, data are copied
		/// and true is returned.
		/// </summary>
		/// <param name="myStream">Destination memory layer.</param>
		/// <param name="addStream">Stream to add to var myStream. Stream content is copied to myStream and the addStream is disposed (not close).</param>
		/// <param name="disposeAddStream">Variable stream will be disposed after reading data (recommended).</param>
		/// <returns>True, when new data are added and false when adding data stream is empty</returns>
		public static bool AppendToMemoryStream( ref MemoryStream myStream, MemoryStream addStream, bool disposeAddStream = true )
		{
			// use new stream
			if( myStream == null )
				myStream = new MemoryStream();
			// no data
			if( addStream == null || addStream.Length == 0 )
				return false;
			// add to memory
			Byte[] stream_data = MemStreamToBytes( addStream, disposeAddStream );
			return AppendToMemoryStream( ref myStream, stream_data );
		}

		/// <summary>
		/// Reads all data from stream and saves them to byte array.
		/// </summary>
		/// <param name="stream">Readed stream.</param>
		/// <param name="disposeStream">Close and dispose stream after (recommended).</param>
		/// <returns>Readed data or empty byte array.</returns>
		public static byte[] MemStreamToBytes( Stream stream, bool disposeStream )
		{
			if( stream == null )
				return null;
			// Position = 0 is recommended
			Byte[] mem_data = new Byte[stream.Length];
			// Reading starts from position 0 whatever the current position is. A single Read is
			// relied on to fill the whole buffer.
			stream.Position = 0;
			stream.Read( mem_data, 0, mem_data.Length );
			if( disposeStream )
			{
				stream.Close();
				stream.Dispose();
			}
			return mem_data;
		}

		/// <summary>
		/// Returns memory stream, putted into buffer.
		/// </summary>
		/// <param name="buffer">Buffer to puth in stream.</param>
		/// <returns>Stream.</returns>
		public static Stream MemStreamFromBytes( byte[] buffer )
		{
			if( buffer == null )
				return null;

			MemoryStream ms = new MemoryStream();
			ms.Write( buffer, 0, buffer.Length );
			// Rewound so the caller reads from the first byte.
			ms.Position = 0;
			return ms;
		}
	}
}
