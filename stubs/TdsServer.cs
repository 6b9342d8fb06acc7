// STAND-IN for Microsoft SQL Server's network side (SQL Server is not available here): a loopback TCP
// server speaking as much TDS 7.4 as System.Data.SqlClient needs (../shared/tds-notes.md): pre-login
// without encryption, login, SQL batches, RPC (sp_executesql and stored procedures with output
// parameters), result sets, row counts, errors and attention. Not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PELVARO.SqlServerStandIn
{
	public class TdsServer : IDisposable
	{
		private const int PACKETSIZE = 4096;
		private static readonly byte[] bytCollation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };	// Chinese_PRC_CI_AS, code page 936
		private readonly TcpListener tcpListener;
		private readonly SqlEngine sqlEngine;

		public int Port => ((IPEndPoint)tcpListener.LocalEndpoint).Port;
		public SqlEngine Engine => sqlEngine;

		/// <summary>
		/// Listens on 127.0.0.1 at intPort (0: a free port).
		/// </summary>
		public TdsServer(SqlEngine sqlEngine, int intPort)
		{
			this.sqlEngine = sqlEngine;
			tcpListener = new TcpListener(IPAddress.Loopback, intPort);
			tcpListener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Dispose() => tcpListener.Stop();

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient tcpClient = tcpListener.AcceptTcpClient();
					new Thread(() => Serve(tcpClient)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		#region requests
		private void Serve(TcpClient tcpClient)
		{
			using (tcpClient)
			using (NetworkStream stmNetwork = tcpClient.GetStream())
			{
				try
				{
					while (true)
					{
						byte bytType = ReadMessage(stmNetwork, out byte[] bytMessage);
						TokenWriter twrAnswer = new TokenWriter();
						switch (bytType)
						{
							case 0x12:
								WritePreLogin(stmNetwork);
								continue;
							case 0x10:
								// The login packet is never read, so any user and password are
								// accepted and the session is always put in master. SQL Server
								// checks the login, rejects a bad one with an error, and switches
								// to the database the client asks for.
								WriteLoginAck(twrAnswer);
								break;
							case 0x01:
								int intHeaders = BitConverter.ToInt32(bytMessage, 0);
								Answer(twrAnswer, () => sqlEngine.ExecuteBatch(Encoding.Unicode.GetString(bytMessage, intHeaders, bytMessage.Length - intHeaders), null), null, false);
								break;
							case 0x03:
								Rpc(twrAnswer, bytMessage);
								break;
							case 0x06:
								twrAnswer.Done(0xFD, 0x20, 0, 0);
								break;
							default:
								return;
						}
						Send(stmNetwork, twrAnswer.ToArray());
					}
				}
				catch (EndOfStreamException) { }
				catch (IOException) { }
			}
		}

		private static byte ReadMessage(Stream stmNetwork, out byte[] bytMessage)
		{
			MemoryStream stmMessage = new MemoryStream();
			byte[] bytHeader = new byte[8];
			while (true)
			{
				stmNetwork.ReadExactly(bytHeader, 0, 8);
				int intLength = (bytHeader[2] << 8) | bytHeader[3];
				byte[] bytData = new byte[intLength - 8];
				stmNetwork.ReadExactly(bytData, 0, bytData.Length);
				stmMessage.Write(bytData, 0, bytData.Length);
				if ((bytHeader[1] & 0x01) != 0)
				{
					bytMessage = stmMessage.ToArray();
					return bytHeader[0];
				}
			}
		}

		private static void Send(Stream stmNetwork, byte[] bytAnswer)
		{
			int intOffset = 0;
			byte bytPacket = 1;
			do
			{
				int intLength = Math.Min(PACKETSIZE - 8, bytAnswer.Length - intOffset);
				bool blnLast = intOffset + intLength >= bytAnswer.Length;
				byte[] bytHeader = { 0x04, (byte)(blnLast ? 0x01 : 0x00), (byte)((intLength + 8) >> 8), (byte)(intLength + 8), 0, 0, bytPacket++, 0 };
				stmNetwork.Write(bytHeader, 0, 8);
				stmNetwork.Write(bytAnswer, intOffset, intLength);
				intOffset += intLength;
			}
			while (intOffset < bytAnswer.Length);
			stmNetwork.Flush();
		}

		private static void WritePreLogin(Stream stmNetwork)
		{
			// VERSION, ENCRYPTION (not supported), INSTOPT, THREADID (empty), MARS, terminator; then their data
			byte[] bytAnswer = {
				0x00, 0, 26, 0, 6,  0x01, 0, 32, 0, 1,  0x02, 0, 33, 0, 1,  0x03, 0, 34, 0, 0,  0x04, 0, 34, 0, 1,  0xFF,
				15, 0, 0x07, 0xD0, 0, 0,  0x02,  0x00,  0x00 };
			Send(stmNetwork, bytAnswer);
		}

		private static void WriteLoginAck(TokenWriter twrAnswer)
		{
			twrAnswer.EnvChange(1, "gs", "master");
			twrAnswer.Byte(0xE3);
			twrAnswer.UShort(8);
			twrAnswer.Byte(7);
			twrAnswer.Byte(5);
			twrAnswer.Bytes(bytCollation);
			twrAnswer.Byte(0);
			twrAnswer.EnvChange(4, PACKETSIZE.ToString(), PACKETSIZE.ToString());
			string strProgram = "SQL Server stand-in";
			twrAnswer.Byte(0xAD);
			twrAnswer.UShort(1 + 4 + 1 + strProgram.Length * 2 + 4);
			twrAnswer.Byte(1);
			twrAnswer.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
			twrAnswer.BVarChar(strProgram);
			twrAnswer.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
			twrAnswer.Done(0xFD, 0, 0, 0);
		}

		/// <summary>
		/// An RPC: sp_executesql (id 10) or a procedure by name, with its parameters.
		/// </summary>
		private void Rpc(TokenWriter twrAnswer, byte[] bytMessage)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(bytMessage));
			reader.ReadBytes(reader.ReadInt32() - 4);
			ushort intNameLength = reader.ReadUInt16();
			string strProcedure = intNameLength == 0xFFFF ? "#" + reader.ReadUInt16() : Encoding.Unicode.GetString(reader.ReadBytes(intNameLength * 2));
			reader.ReadUInt16();
			List<KeyValuePair<string, object>> lstParameters = new List<KeyValuePair<string, object>>();
			List<string> lstOutputs = new List<string>();
			while (reader.BaseStream.Position < reader.BaseStream.Length)
			{
				string strName = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
				byte bytStatus = reader.ReadByte();
				lstParameters.Add(new KeyValuePair<string, object>(strName == "" ? null : strName, ReadValue(reader)));
				if ((bytStatus & 0x01) != 0)
					lstOutputs.Add(strName);
			}
			Dictionary<string, object> hstOutputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			if (strProcedure == "#10")
			{
				Dictionary<string, object> hstValues = lstParameters.Skip(2).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
				Answer(twrAnswer, () => sqlEngine.ExecuteBatch((string)lstParameters[0].Value, hstValues), hstOutputs, true);
			}
			else
				Answer(twrAnswer, () => sqlEngine.CallProcedure(strProcedure, lstParameters, hstOutputs), hstOutputs, true);
			if (twrAnswer.Failed)
				return;
			// The return status sent after an RPC is always 0 here, whereas SQL Server sends the
			// value the procedure returned.
			twrAnswer.Byte(0x79);
			twrAnswer.Int(0);
			foreach (string strOutput in lstOutputs)
			{
				object objValue = hstOutputs.TryGetValue(strOutput, out object objOut) ? objOut : null;
				twrAnswer.Byte(0xAC);
				twrAnswer.UShort(lstParameters.FindIndex(p => p.Key == strOutput));
				twrAnswer.BVarChar(strOutput);
				twrAnswer.Byte(0x01);
				twrAnswer.Int(0);
				twrAnswer.UShort(0x0001);
				Type typValue = objValue?.GetType() ?? typeof(int);
				byte bytScale = TokenWriter.Scale(typValue, new[] { objValue });
				twrAnswer.TypeInfo(typValue, bytScale);
				twrAnswer.Value(typValue, objValue, bytScale);
			}
			twrAnswer.Done(0xFE, 0, 0, 0);
		}

		/// <summary>
		/// Result sets and counts, or the error; in an RPC they end with DONEINPROC, in a batch with DONE.
		/// </summary>
		private void Answer(TokenWriter twrAnswer, Func<List<StatementResult>> fncRun, Dictionary<string, object> hstOutputs, bool blnInProc)
		{
			List<StatementResult> lstResults;
			try
			{
				lstResults = fncRun();
			}
			catch (Exception e)
			{
				SqlServerError sqlError = e as SqlServerError ?? new SqlServerError(50000, e.Message);
				twrAnswer.Error(sqlError.Number, sqlError.Message);
				twrAnswer.Done(blnInProc ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0);
				twrAnswer.Failed = true;
				return;
			}
			for (int i = 0; i < lstResults.Count; i++)
			{
				StatementResult stmResult = lstResults[i];
				if (stmResult.Set != null)
					twrAnswer.ResultSet(stmResult.Set);
				bool blnLast = i == lstResults.Count - 1 && !blnInProc;
				twrAnswer.Done(blnInProc ? (byte)0xFF : (byte)0xFD, (ushort)(0x10 | (blnLast ? 0 : 0x01)), (ushort)(stmResult.Set != null ? 0xC1 : 0xC5), stmResult.RowsAffected);
			}
			if (lstResults.Count == 0 && !blnInProc)
				twrAnswer.Done(0xFD, 0, 0, 0);
		}

		/// <summary>
		/// One RPC parameter value: TYPE_INFO, then the value.
		/// </summary>
		private static object ReadValue(BinaryReader reader)
		{
			byte bytType = reader.ReadByte();
			switch (bytType)
			{
				case 0x26: case 0x68: case 0x6D: case 0x6F:
				{
					reader.ReadByte();
					int intLength = reader.ReadByte();
					if (intLength == 0)
						return null;
					byte[] bytValue = reader.ReadBytes(intLength);
					if (bytType == 0x68)
						return bytValue[0] != 0;
					if (bytType == 0x6D)
						return intLength == 4 ? BitConverter.ToSingle(bytValue, 0) : BitConverter.ToDouble(bytValue, 0);
					if (bytType == 0x6F)
						return intLength == 4
							? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytValue, 0)).AddMinutes(BitConverter.ToUInt16(bytValue, 2))
							: new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytValue, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytValue, 4) * 10 / 3.0));
					return intLength switch { 1 => (int)bytValue[0], 2 => (int)BitConverter.ToInt16(bytValue, 0), 4 => BitConverter.ToInt32(bytValue, 0), _ => BitConverter.ToInt64(bytValue, 0) };
				}
				case 0x30: return (int)reader.ReadByte();
				case 0x34: return (int)reader.ReadInt16();
				case 0x38: return reader.ReadInt32();
				case 0x7F: return reader.ReadInt64();
				case 0x32: return reader.ReadByte() != 0;
				case 0x6A: case 0x6C:
				{
					reader.ReadByte();
					reader.ReadByte();
					byte bytScale = reader.ReadByte();
					int intLength = reader.ReadByte();
					if (intLength == 0)
						return null;
					bool blnPositive = reader.ReadByte() == 1;
					byte[] bytMagnitude = reader.ReadBytes(intLength - 1).Concat(new byte[16]).Take(16).ToArray();
					decimal decValue = new decimal(BitConverter.ToInt32(bytMagnitude, 0), BitConverter.ToInt32(bytMagnitude, 4), BitConverter.ToInt32(bytMagnitude, 8), !blnPositive, bytScale);
					return decValue;
				}
				case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
				{
					ushort intMax = reader.ReadUInt16();
					bool blnText = bytType != 0xA5 && bytType != 0xAD;
					if (blnText)
						reader.ReadBytes(5);
					byte[] bytValue;
					if (intMax == 0xFFFF)
						bytValue = ReadPlp(reader);
					else
					{
						ushort intLength = reader.ReadUInt16();
						bytValue = intLength == 0xFFFF ? null : reader.ReadBytes(intLength);
					}
					if (bytValue == null || !blnText)
						return bytValue;
					return (bytType == 0xE7 || bytType == 0xEF) ? Encoding.Unicode.GetString(bytValue) : SqlEngine.GBK.GetString(bytValue);
				}
				case 0x63: case 0x23: case 0x22:
				{
					reader.ReadInt32();
					if (bytType != 0x22)
						reader.ReadBytes(5);
					int intLength = reader.ReadInt32();
					if (intLength == -1)
						return null;
					byte[] bytValue = reader.ReadBytes(intLength);
					return bytType == 0x63 ? Encoding.Unicode.GetString(bytValue) : bytType == 0x23 ? SqlEngine.GBK.GetString(bytValue) : bytValue;
				}
				default:
					// Parameters of types not listed above, such as uniqueidentifier or date, are
					// refused with error 50000, though SQL Server accepts them.
					throw new SqlServerError(50000, "This stand-in does not read parameters of TDS type 0x" + bytType.ToString("X2") + ".");
			}
		}

		private static byte[] ReadPlp(BinaryReader reader)
		{
			ulong intTotal = reader.ReadUInt64();
			if (intTotal == ulong.MaxValue)
				return null;
			MemoryStream stmValue = new MemoryStream();
			for (int intChunk = reader.ReadInt32(); intChunk != 0; intChunk = reader.ReadInt32())
				stmValue.Write(reader.ReadBytes(intChunk), 0, intChunk);
			return stmValue.ToArray();
		}
		#endregion

		/// <summary>
		/// Writes TDS tokens.
		/// </summary>
		private class TokenWriter
		{
			private readonly MemoryStream stmTokens = new MemoryStream();
			public bool Failed;

			public byte[] ToArray() => stmTokens.ToArray();
			public void Byte(byte bytValue) => stmTokens.WriteByte(bytValue);
			public void Bytes(byte[] bytValue) => stmTokens.Write(bytValue, 0, bytValue.Length);
			public void UShort(int intValue) => Bytes(BitConverter.GetBytes((ushort)intValue));
			public void Int(int intValue) => Bytes(BitConverter.GetBytes(intValue));

			public void BVarChar(string strValue)
			{
				Byte((byte)strValue.Length);
				Bytes(Encoding.Unicode.GetBytes(strValue));
			}

			public void EnvChange(byte bytType, string strNew, string strOld)
			{
				Byte(0xE3);
				UShort(3 + 2 * (strNew.Length + strOld.Length));
				Byte(bytType);
				BVarChar(strNew);
				BVarChar(strOld);
			}

			public void Done(byte bytToken, ushort intStatus, ushort intCommand, long intRows)
			{
				Byte(bytToken);
				UShort(intStatus);
				UShort(intCommand);
				Bytes(BitConverter.GetBytes(intRows));
			}

			public void Error(int intNumber, string strMessage)
			{
				byte[] bytMessage = Encoding.Unicode.GetBytes(strMessage);
				Byte(0xAA);
				UShort(4 + 1 + 1 + 2 + bytMessage.Length + 1 + 1 + 4);
				Int(intNumber);
				Byte(1);
				Byte(16);
				UShort(strMessage.Length);
				Bytes(bytMessage);
				Byte(0);
				Byte(0);
				Int(1);
			}

			public void ResultSet(ResultSet rstResult)
			{
				Byte(0x81);
				UShort(rstResult.Names.Length);
				byte[] bytScales = new byte[rstResult.Names.Length];
				for (int i = 0; i < rstResult.Names.Length; i++)
				{
					bytScales[i] = Scale(rstResult.Types[i], rstResult.Rows.Select(r => r[i]));
					Int(0);
					UShort(0x0001);
					TypeInfo(rstResult.Types[i], bytScales[i]);
					BVarChar(rstResult.Names[i]);
				}
				foreach (object[] objRow in rstResult.Rows)
				{
					Byte(0xD1);
					for (int i = 0; i < objRow.Length; i++)
						Value(rstResult.Types[i], objRow[i], bytScales[i]);
				}
			}

			/// <summary>
			/// The scale of a decimal column: the largest of its values'.
			/// </summary>
			public static byte Scale(Type typColumn, IEnumerable<object> objValues)
			{
				if (typColumn != typeof(decimal))
					return 0;
				return (byte)objValues.Select(o => o == null ? 0 : (decimal.GetBits((decimal)o)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();
			}

			public void TypeInfo(Type typColumn, byte bytScale)
			{
				if (typColumn == typeof(int) || typColumn == typeof(long))
					Bytes(new byte[] { 0x26, (byte)(typColumn == typeof(int) ? 4 : 8) });
				else if (typColumn == typeof(double) || typColumn == typeof(float))
					Bytes(new byte[] { 0x6D, 8 });
				else if (typColumn == typeof(decimal))
					Bytes(new byte[] { 0x6A, 17, 38, bytScale });
				else if (typColumn == typeof(bool))
					Bytes(new byte[] { 0x68, 1 });
				else if (typColumn == typeof(DateTime))
					Bytes(new byte[] { 0x6F, 8 });
				else if (typColumn == typeof(byte[]))
					Bytes(new byte[] { 0xA5, 0xFF, 0xFF });
				else
				{
					Bytes(new byte[] { 0xE7, 0xFF, 0xFF });
					Bytes(bytCollation);
				}
			}

			public void Value(Type typColumn, object objValue, byte bytScale)
			{
				if (typColumn == typeof(int) || typColumn == typeof(long) || typColumn == typeof(double) || typColumn == typeof(float) || typColumn == typeof(bool) || typColumn == typeof(DateTime) || typColumn == typeof(decimal))
				{
					if (objValue == null)
					{
						Byte(0);
						return;
					}
				}
				if (typColumn == typeof(int))
				{
					Byte(4);
					Int(Convert.ToInt32(objValue));
				}
				else if (typColumn == typeof(long))
				{
					Byte(8);
					Bytes(BitConverter.GetBytes(Convert.ToInt64(objValue)));
				}
				else if (typColumn == typeof(double) || typColumn == typeof(float))
				{
					Byte(8);
					Bytes(BitConverter.GetBytes(Convert.ToDouble(objValue)));
				}
				else if (typColumn == typeof(bool))
				{
					Byte(1);
					Byte((byte)((bool)objValue ? 1 : 0));
				}
				else if (typColumn == typeof(DateTime))
				{
					DateTime dtmValue = (DateTime)objValue;
					Byte(8);
					Int((dtmValue.Date - new DateTime(1900, 1, 1)).Days);
					Bytes(BitConverter.GetBytes((uint)Math.Round(dtmValue.TimeOfDay.TotalMilliseconds * 3 / 10)));
				}
				else if (typColumn == typeof(decimal))
				{
					decimal decValue = Math.Round((decimal)objValue, bytScale);
					decimal decScaled = Math.Abs(decValue);
					for (int i = 0; i < bytScale; i++)
						decScaled *= 10;
					int[] intBits = decimal.GetBits(decimal.Truncate(decScaled));
					Byte(17);
					Byte((byte)(decValue < 0 ? 0 : 1));
					Int(intBits[0]);
					Int(intBits[1]);
					Int(intBits[2]);
					Int(0);
				}
				else
				{
					byte[] bytValue = objValue == null ? null : objValue as byte[] ?? Encoding.Unicode.GetBytes(objValue.ToString());
					if (bytValue == null)
					{
						Bytes(BitConverter.GetBytes(ulong.MaxValue));
						return;
					}
					Bytes(BitConverter.GetBytes((ulong)bytValue.Length));
					if (bytValue.Length > 0)
					{
						Int(bytValue.Length);
						Bytes(bytValue);
					}
					Int(0);
				}
			}
		}
	}
}
