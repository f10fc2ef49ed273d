// Part of the stand-in for Microsoft SQL Server (see Program.cs): as much of the TDS protocol as
// System.Data.SqlClient needs to log in and to run a SQL batch or an sp_executesql call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStub
{
	public class TdsServer
	{
		// Message types of the packet header.
		const byte SqlBatch = 0x01, Rpc = 0x03, TabularResult = 0x04, Login7 = 0x10, PreLogin = 0x12;
		const int PacketSize = 4096;
		const ushort SpExecuteSql = 10;
		// SQL_Latin1_General_CP1_CI_AS: locale 0x0409 with its flags, then the sort id.
		static readonly byte[] Collation = {0x09, 0x04, 0xD0, 0x00, 0x34};

		readonly Catalog catalog;
		TcpListener listener;

		public TdsServer(Catalog catalog)
		{
			this.catalog = catalog;
		}

		/// <summary>
		/// Listens on 127.0.0.1 and serves each connection on a thread of its own.
		/// </summary>
		public void Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		void Accept()
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					byte type;
					byte[] message;
					while ((message = ReadMessage(stream, out type)) != null)
					{
						if (type == PreLogin)
							Send(stream, PreLoginResponse());
						else if (type == Login7)
							Send(stream, LoginResponse());
						else if (type == SqlBatch || type == Rpc)
							Send(stream, Answer(message, type == Rpc));
						else
							return;
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// The payload of one client message, which may span several packets; null at the end of
		/// the stream.
		/// </summary>
		static byte[] ReadMessage(Stream stream, out byte type)
		{
			MemoryStream payload = new MemoryStream();
			type = 0;
			while (true)
			{
				byte[] header = ReadExactly(stream, 8);
				if (header == null)
					return null;
				type = header[0];
				byte[] body = ReadExactly(stream, (header[2] << 8 | header[3]) - 8);
				if (body == null)
					return null;
				payload.Write(body, 0, body.Length);
				if ((header[1] & 0x01) != 0)
					return payload.ToArray();
			}
		}

		static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			for (int read = 0, n; read < count; read += n)
				if ((n = stream.Read(buffer, read, count - read)) == 0)
					return null;
			return buffer;
		}

		/// <summary>
		/// Sends a tabular result in packets of at most PacketSize bytes; the last one ends the
		/// message.
		/// </summary>
		static void Send(Stream stream, byte[] payload)
		{
			int offset = 0;
			byte packetId = 1;
			do
			{
				int length = Math.Min(PacketSize - 8, payload.Length - offset);
				bool last = offset + length == payload.Length;
				byte[] packet = new byte[length + 8];
				packet[0] = TabularResult;
				packet[1] = (byte)(last ? 0x01 : 0x00);
				packet[2] = (byte)((length + 8) >> 8);
				packet[3] = (byte)(length + 8);
				packet[6] = packetId++;
				Array.Copy(payload, offset, packet, 8, length);
				stream.Write(packet, 0, packet.Length);
				offset += length;
			} while (offset < payload.Length);
		}

		/// <summary>
		/// Version, encryption not supported, no instance, no MARS.
		/// </summary>
		static byte[] PreLoginResponse()
		{
			byte[][] options = { new byte[] {15, 0, 0x07, 0xD0, 0, 0}, new byte[] {0x02}, new byte[] {0x00}, new byte[] {0x00} };
			byte[] option = { 0x00, 0x01, 0x02, 0x04 };
			MemoryStream payload = new MemoryStream();
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++)
			{
				payload.Write(new byte[] { option[i], (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length }, 0, 5);
				offset += options[i].Length;
			}
			payload.WriteByte(0xFF);
			foreach (byte[] data in options)
				payload.Write(data, 0, data.Length);
			return payload.ToArray();
		}

		/// <summary>
		/// Any login is accepted: the default collation, LOGINACK for TDS 7.4 and DONE.
		/// </summary>
		static byte[] LoginResponse()
		{
			MemoryStream payload = new MemoryStream();
			BinaryWriter w = new BinaryWriter(payload, Encoding.Unicode);
			w.Write((byte)0xE3);
			w.Write((ushort)(3 + Collation.Length));
			w.Write((byte)7);
			w.Write((byte)Collation.Length);
			w.Write(Collation);
			w.Write((byte)0);

			string program = "SqlServerStub";
			w.Write((byte)0xAD);
			w.Write((ushort)(10 + 2 * program.Length));
			w.Write((byte)1);
			w.Write(new byte[] {0x74, 0x00, 0x00, 0x04});
			w.Write((byte)program.Length);
			w.Write(program.ToCharArray());
			w.Write(new byte[] {15, 0, 0x07, 0xD0});
			WriteDone(w, 0, 0, 0);
			return payload.ToArray();
		}

		/// <summary>
		/// The rows of the statement that a batch or an sp_executesql call carries, or an ERROR.
		/// </summary>
		byte[] Answer(byte[] message, bool rpc)
		{
			MemoryStream payload = new MemoryStream();
			BinaryWriter w = new BinaryWriter(payload, Encoding.Unicode);
			try
			{
				BinaryReader r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
				r.ReadBytes((int)r.ReadUInt32() - 4);
				Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				string sql = rpc ? ReadExecuteSql(r, parameters) : Encoding.Unicode.GetString(r.ReadBytes(message.Length));
				WriteResult(w, catalog.Execute(sql, parameters));
			}
			catch (Exception e)
			{
				payload.SetLength(0);
				WriteError(w, e is QueryException ? e.Message : "The stand-in could not read the request: " + e.Message);
			}
			return payload.ToArray();
		}

		/// <summary>
		/// sp_executesql takes the statement, the declaration of its parameters, then their values.
		/// </summary>
		static string ReadExecuteSql(BinaryReader r, Dictionary<string, object> parameters)
		{
			ushort nameLength = r.ReadUInt16();
			bool executeSql = nameLength == 0xFFFF ? r.ReadUInt16() == SpExecuteSql : ReadString(r, nameLength) == "sp_executesql";
			if (!executeSql)
				throw new QueryException("The stand-in runs no stored procedure but sp_executesql.");
			r.ReadUInt16();
			List<object> values = new List<object>();
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				string name = ReadString(r, r.ReadByte());
				r.ReadByte();
				object value = ReadValue(r);
				if (values.Count >= 2)
					parameters[name.TrimStart('@')] = value;
				values.Add(value);
			}
			return (string)values[0];
		}

		static string ReadString(BinaryReader r, int characters)
		{
			return Encoding.Unicode.GetString(r.ReadBytes(2 * characters));
		}

		/// <summary>
		/// An nvarchar value, sent either with its length or, for nvarchar(max), in chunks.
		/// </summary>
		static object ReadValue(BinaryReader r)
		{
			byte type = r.ReadByte();
			if (type != 0xE7)
				throw new QueryException("The stand-in takes nvarchar parameters only, not type 0x" + type.ToString("X2") + ".");
			ushort maxLength = r.ReadUInt16();
			r.ReadBytes(Collation.Length);
			if (maxLength != 0xFFFF)
			{
				ushort length = r.ReadUInt16();
				return length == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
			}
			if (r.ReadUInt64() == ulong.MaxValue)
				return DBNull.Value;
			MemoryStream data = new MemoryStream();
			for (uint chunk; (chunk = r.ReadUInt32()) != 0; )
				data.Write(r.ReadBytes((int)chunk), 0, (int)chunk);
			return Encoding.Unicode.GetString(data.ToArray());
		}

		static void WriteResult(BinaryWriter w, ResultSet result)
		{
			w.Write((byte)0x81);
			w.Write((ushort)result.Names.Length);
			for (int i = 0; i < result.Names.Length; i++)
			{
				w.Write((uint)0);
				w.Write((ushort)0);
				if (result.Types[i] == typeof(string))
				{
					w.Write((byte)0xE7);
					w.Write((ushort)256);
					w.Write(Collation);
				}
				else
				{
					w.Write(result.Types[i] == typeof(int) ? (byte)0x38 : result.Types[i] == typeof(short) ? (byte)0x34 : (byte)0x30);
				}
				w.Write((byte)result.Names[i].Length);
				w.Write(result.Names[i].ToCharArray());
			}
			foreach (object[] row in result.Rows)
			{
				w.Write((byte)0xD1);
				foreach (object value in row)
				{
					if (value is string)
					{
						w.Write((ushort)(2 * ((string)value).Length));
						w.Write(((string)value).ToCharArray());
					}
					else if (value is int)
						w.Write((int)value);
					else if (value is short)
						w.Write((short)value);
					else
						w.Write((byte)value);
				}
			}
			WriteDone(w, 0x10, 0xC1, result.Rows.Count);
		}

		static void WriteError(BinaryWriter w, string message)
		{
			w.Write((byte)0xAA);
			w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 1 + 4));
			w.Write(50000);
			w.Write((byte)1);
			w.Write((byte)16);
			w.Write((ushort)message.Length);
			w.Write(message.ToCharArray());
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write(1);
			WriteDone(w, 0x02, 0, 0);
		}

		static void WriteDone(BinaryWriter w, ushort status, ushort command, long rows)
		{
			w.Write((byte)0xFD);
			w.Write(status);
			w.Write(command);
			w.Write(rows);
		}
	}
}
