using System;
using System.IO;
using System.Collections;
using System.Data;

namespace ass_base
{
/// <summary>
/// Класс заголовка файла STDBase
/// </summary>
public struct SHeader
{
    // Сигнатура файла - 8 байт
    public String TableSign;
    // Версия - 4 байта
    public int Version;
    // Количество записей - 4 байта
    public int RecordCount;
    // Начало первой записи - 2 байта
    public int FirstRecordPos;
    // Размер записи - 2 байта
    public int RecordLen;
    // Зашифрованные ли данные - 4 байта
    public bool IsEncrypted;
    // Есть ли удалённые записи в базе - 32 бита
    public bool HasntDeletedRows;
    //  Указатель базы данных - 6 байтов
    public String DB_SymbolID;
    // Относится к версии базы данных - 2 байта
    // Номер поколения - 2 байта
    // Номер редакции - 2 байта
    // Уточняет последующие действия - 2 байта
    // Зарезервировано - 30 байтов
    public byte[] Reserved;

    /// <summary>
    /// Reads the fixed 72-byte header in file order: 8, 4, 4, 2, 2, 4, 4 and 6 bytes, then four
    /// 2-byte version parts and 30 reserved bytes. Each version part is cut to a byte and stored in
    /// ver. CreateHeader must write this same layout.
    /// </summary>
    public SHeader(ref FileStream fs, ref verMT ver)
    {
        // The reader is not disposed, because disposing it would close fs before the field
        // descriptors and records are read.
        BinaryReader r = new BinaryReader(fs);
        
        TableSign           = STDBase.ByteArray2String(r.ReadBytes(8));
        Version             = (int)r.ReadUInt32();
        RecordCount         = (int)r.ReadUInt32();
        FirstRecordPos      = r.ReadUInt16();
        RecordLen           = r.ReadUInt16();
        // Any nonzero 4-byte value counts as true. CreateHeader writes 1 or 0 in the first byte of
        // the slot.
        IsEncrypted         = (r.ReadUInt32() > 0) ? true : false;
        HasntDeletedRows    = (r.ReadUInt32() > 0) ? true : false;
        DB_SymbolID         = STDBase.ByteArray2String(r.ReadBytes(6));
        ver.major           = (byte)r.ReadUInt16();
        ver.minor           = (byte)r.ReadUInt16();
        ver.submajor        = (byte)r.ReadUInt16();
        ver.subminor        = (byte)r.ReadUInt16();
        Reserved            = r.ReadBytes(30);
    }
}

/// <summary>
/// Класс описателя поля STDBase
/// </summary>
public struct SField
{
    // Имя поля - 30 байт
    public String FieldName;
    // Тип поля - 1 байт
    public char Type;
    // Смещение - 2 байта
    public UInt16 Offset;
    // Длина поля базы - 1 байт
    public byte FieldLength;

    /// <summary>
    /// Reads one 36-byte descriptor: a 30-byte name, a 2-byte type slot, a 2-byte offset and a
    /// 2-byte length slot. Only the first byte of each slot is kept, because SetFieldList writes a
    /// '\n' into the second.
    /// </summary>
    public SField(ref FileStream fs)
    {
        BinaryReader r = new BinaryReader(fs);
        FieldName = STDBase.ByteArray2String(r.ReadBytes(30));
        Type = (char)r.ReadBytes(2)[0];
        Offset = r.ReadUInt16();
        FieldLength = r.ReadBytes(2)[0];
    }

    public SField(string name, char type, UInt16 offset, byte len)
    {
        FieldName = name;
        Type = type;
        Offset = offset;
        FieldLength = len;
    }

    public void Set(string name, char type, UInt16 offset, byte len)
    {
        FieldName = name;
        Type = type;
        Offset = offset;
        FieldLength = len;
    }
}

public class verMT
{
        public byte major = 2;
        public byte minor = 12;
        public byte submajor;
        public byte subminor;

        /// <summary>
        /// Splits a decimal number laid out as MMmmSSss. For example, 2120305 gives 2, 12, 3 and 5.
        /// Convert.ToByte throws OverflowException if ver is negative or any part exceeds 255, such
        /// as a major part from 256000000 upward.
        /// </summary>
        public void init(long ver)
        {
            major = Convert.ToByte(ver / 1000000L);
            minor = Convert.ToByte((ver - major * 1000000) / 10000L);
            submajor = Convert.ToByte((ver - major * 1000000 - minor * 10000) / 100L);
            subminor = Convert.ToByte((ver - major * 1000000 - minor * 10000 - submajor * 100));
        }
}

/// <summary>
/// Класс, выполняющий операции чтения и записи таблиц в базе STDBase
/// </summary>
public class STDBase
{
	/// <summary>
	/// fs, head and fieldList hold per-call state that GetData and PutTable overwrite, so calls on
	/// one instance must not overlap.
	/// </summary>
	FileStream fs;
	SHeader head;
	ArrayList fieldList;
    verMT ver;

    public STDBase()
    {
        ver = new verMT();
    }

    /// <summary>
    /// GetData later overwrites these parts with each file's version, so a PutTable call after a
    /// read writes that file's version.
    /// </summary>
    public STDBase(long lver)
    {
        ver = new verMT();
        ver.init(lver);
    }

    public verMT GetVer()
    {
        return ver;
    }


    /// <summary>
    /// Метод, который записывает таблицу в файл формата базы STDBase
    /// </summary>
    /// <param name="filename">Имя файла базы данных STDBase</param>
    /// <param name="dt">DataTable контейнер с данными</param>
	public void PutTable(string filename, DataTable dt)
	{		
		PutTable(filename, dt, false);
	}

    /// <summary>
    /// Метод, который записывает таблицу в файл формата базы STDBase
    /// </summary>
    /// <param name="filename">Имя файла базы данных STDBase</param>
    /// <param name="dt">DataTable контейнер с данными</param>
    public void PutTable(string filename, DataTable dt, bool bUnicode)
    {
        UInt32 rowsize = 0;
        UInt16 firstrecordpos = 0;
        // SetFieldList must run first. It yields the record size and first record offset for the
        // header, and it rebuilds fieldList, which PutData walks by column index.
        byte[] fields = SetFieldList(dt, out rowsize, out firstrecordpos, bUnicode);
        byte[] headerarr = CreateHeader(dt.Rows.Count, rowsize, firstrecordpos);
        FileStream fs = null;
        try
        {
            // FileMode.Create truncates an existing file, so a failure part-way leaves a partial
            // table rather than the old one.
            fs = System.IO.File.Open(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            using (BinaryWriter w = new BinaryWriter(fs))
            {
                w.Write(headerarr);
                w.Write(fields);
                // PutData closes fs when its own writer is disposed. The later Close calls on the
                // closed stream have no further effect.
                PutData(dt, ref fs, firstrecordpos, bUnicode);
            }
        }
        finally
        {
            if (fs != null)
            {
                fs.Close();
                fs.Dispose();
            }
        }
    }

	/// <summary>
	/// Метод, который записывает данные из dt в fs
	/// </summary>
	/// <param name="dt">В каком DataTable хранятся данные, которые необходимо записать</param>
	/// <param name="fs">В какой файл необходимо записать данные</param>
	/// <param name="firstrecordpos">Позиция первой записи</param>
    private void PutData(DataTable dt, ref FileStream fs, UInt16 firstrecordpos, bool bUnicode)
	{
		using (BinaryWriter w = new BinaryWriter(fs))
		{
			// curpos is the absolute position of the current field: firstrecordpos + row * rowsize
			// + the field offset.
			int curpos = firstrecordpos;
			for (int row = 0; row < dt.Rows.Count; row++)
			{
				// Записываем пометку об удалении записи, т.к. данный статус не поддерживается, то при записи он будет всегда одинаков
				w.Write(' ');
				// The mark is one byte because BinaryWriter encodes chars as UTF-8 by default.
				// SetFieldList starts offsets at 1 to make room for it.
				curpos++;
				// Columns match fieldList by index, because SetFieldList built fieldList in
				// dt.Columns order.
				for (int col = 0; col < fieldList.Count; col++)
				{					
					SField f = (SField)fieldList[col];
					try
					{
						// A null is stored as zero bytes. GetData reads it back as zero, empty
						// text or 1 January 1900, never as DBNull.
						if (dt.Rows[row][col] == null || Convert.IsDBNull(dt.Rows[row][col]))
						{
							// Записываем NULL значения столько раз, сколько необходимо
							int length = f.FieldLength;
							byte[] bb = new byte[length];
							w.Write(bb, 0, length);
						}
						else
						{
							switch (f.Type)
							{
								case 'B':
									// Convert.ToByte throws outside 0 to 255, and the catch then
									// fails the write. A bool becomes 1 or 0.
									w.Write(Convert.ToByte(dt.Rows[row][col]));
									break;
								case 'W':
									// A negative short keeps its two bytes, which GetData reads
									// back as the same Int16.
									w.Write(unchecked((UInt16)Convert.ToInt32(dt.Rows[row][col])));
									break;
								case 'I':
									w.Write(Convert.ToInt32(dt.Rows[row][col]));
									break;
								// Int64 and UInt64 columns also land here. Values outside the
								// Int32 range throw and fail the write.
								case 'L':
									w.Write(Convert.ToInt32(dt.Rows[row][col]));
									break;
								case 'D':
									w.Write(Convert.ToDouble(dt.Rows[row][col]));
									break;
								case 'C':									
									int length = f.FieldLength;
									string s = dt.Rows[row][col].ToString();
									byte[] bb = new byte[length];
									// Text longer than FieldLength bytes in the default code page
									// makes CopyTo throw, and the write then fails.
									// Text that fills the field exactly leaves no terminating NUL.
									System.Text.Encoding.Default.GetBytes(s).CopyTo(bb, 0);
									w.Write(bb, 0, length);
									break;
                                case 'U':
                                    int iLength = f.FieldLength;
                                    string strVal = dt.Rows[row][col].ToString();
                                    byte[] bT = new byte[iLength];
                                    // UTF-16 takes 2 bytes per char. Over-long text fails the
                                    // write in the catch, as in 'C'.
                                    System.Text.Encoding.Unicode.GetBytes(strVal).CopyTo(bT, 0);
                                    w.Write(bT, 0, iLength);
                                    break;
								case 'T':				
									DateTime dat = Convert.ToDateTime(dt.Rows[row][col]);
									if (dat.Year == 1900)	// Дату со значением "1 января 1900" он считает датой "30 декабря 1899" =(
									{
										// Every date in 1900 becomes 30 December 1899, OA day 0,
										// keeping its time to the second. GetData adds 2 to OA
										// values up to 2, so such a date reads back as 1 January
										// 1900 at that time.
										dat = new DateTime(1899, 12, 30, dat.Hour, dat.Minute, dat.Second);
									}
									// The OA date is a count of days since 30 December 1899,
									// written as 8 bytes to match FieldLength 8.
									double tmp = dat.ToOADate();
									w.Write(tmp);
									break;
								default :
									int length2 = f.FieldLength;
									string s2 = dt.Rows[row][col].ToString();
									byte[] bb2 = new byte[length2];
									System.Text.Encoding.Default.GetBytes(s2).CopyTo(bb2, 0);
									w.Write(bb2, 0, length2);
									break;
							}
						}
					}
					catch (Exception)
					{
						// Проводим очистку записи, если произошла ошибка
						w.Seek(curpos, SeekOrigin.Begin);
						// Seeking back to curpos overwrites any part of the value already written.
						// The error then goes on to PutTable's caller, so the lost value is
						// reported.
						int length = f.FieldLength;
						byte[] b = new byte[length];
						w.Write(b, 0, length);
						throw;
					}
					// Advancing by FieldLength, not by bytes written, keeps curpos on field
					// boundaries for the catch above.
					curpos+=f.FieldLength;					
				}
			}
		}
	}

	/// <summary>
	/// Метод, который создаёт заголовок таблицы
	/// </summary>
	/// <param name="recordcount">Количество записей в таблице</param>
	/// <param name="rowsize">Размер записи</param>
	/// <param name="firstrecordpos">Позиция первой записи</param>
	/// <returns>В массиве байтов записан готовый заголовок</returns>
	private byte[] CreateHeader(int recordcount, UInt32 rowsize, UInt16 firstrecordpos)
	{
		// Lays out the 72 bytes that SHeader reads. The signature and symbol id must encode to 7
		// and 5 bytes so that the added NULs bring them to 8 and 6. Each version part is written
		// as a byte plus 0x00, which is the little-endian UInt16 that SHeader reads.
		byte[] buff = new byte[72];
		head.TableSign = "STDBase";
		head.Version = 2;
		head.RecordCount = recordcount;
		head.FirstRecordPos = firstrecordpos;
		head.RecordLen = (int)rowsize;
		head.IsEncrypted = false;
		head.HasntDeletedRows = true;
		head.DB_SymbolID = "MTPRO";
		// Closing the writer also closes ms, but buff stays readable and keeps the written bytes.
		using (MemoryStream ms = new MemoryStream(buff, true))
		{
			using (BinaryWriter s = new BinaryWriter(ms))
			{
				s.Write(String2ByteArray(head.TableSign));		// 8 байт.
				s.Write((byte)0x00);
				s.Write((uint)head.Version);					// 12 байт.
				s.Write((uint)recordcount);						// 16 байт.
				s.Write((UInt16)firstrecordpos);				// 18 байт.
				s.Write((UInt16)rowsize);						// 20 байт.
				s.Write(ToByteArray(false));					// 24 байт. // IsEncrypted
				s.Write(ToByteArray(true));						// 28 байт. // HasntDeletedRows 
				s.Write(String2ByteArray(head.DB_SymbolID));	// 34 байт.
				s.Write((byte)0x00);
                s.Write((byte)this.GetVer().major);						// 36 байт.
				s.Write((byte)0x00);							// 36 байт.
                s.Write((byte)this.GetVer().minor);						// 38 байт. // Версия базы данных. Маджор версия
				s.Write((byte)0x00);							// 38 байт.
                s.Write((byte)this.GetVer().submajor);					// 40 байт. // Bетка базы данных. Минор версия
				s.Write((byte)0x00);							// 40 байт.
                s.Write((byte)this.GetVer().subminor);					// 42 байт. // Сабревизия базы
				s.Write((byte)0x00);							// 42 байт.
				s.Write(new byte[30]);							// 72 байт.
				s.Close();
			}
		}
		return buff;
	}

	/// <summary>
	/// Pads the 1-byte BitConverter form of a bool to the 4-byte flag slot. For example, true gives
	/// 01 00 00 00.
	/// </summary>
	private byte[] ToByteArray(bool val)
	{
		byte[] ret = new byte[4];
		BitConverter.GetBytes(val).CopyTo(ret, 0);
		return ret;
	}

    /// <summary>
    /// Builds one 36-byte descriptor per column and fills fieldList in column order. The first
    /// record starts at 72 + 36 × column count; for example, 3 columns give 180, and
    /// Convert.ToUInt16 throws past 1818 columns. rowsize is 1 plus all field lengths; for example,
    /// an int and a double column give offsets 1 and 5 and a rowsize of 13.
    /// </summary>
    private byte[] SetFieldList(DataTable dt, out UInt32 rowsize, out ushort firstrecordpos, bool bUnicode)
	{
		// Размер заголовка таблицы
		int headersize = 72;
		// Размер информации о полях таблицы
		int fieldssize = 36 * dt.Columns.Count;
		int padding = 0;
		// Позиция первой записи
		firstrecordpos = (Convert.ToUInt16(headersize + fieldssize + padding));
		byte[] buff = new byte[fieldssize + padding];	// Буфер для хранения информации об полях
		UInt16 offset = 1;								// Смещение от начала первого поля (первое поле всегда занимает 1 байт)
		MemoryStream ms = new MemoryStream(buff, true);
		BinaryWriter s = new BinaryWriter(ms);
		fieldList = new ArrayList();
		// Формируем информацию о полях таблицы, заносим информацию в буфер и список
		foreach (DataColumn c in dt.Columns)
		{
			byte[] bn = new byte[30];
			for (int i = 0; i < bn.Length; i++)
			{
				bn[i] = (byte)0x00;
			}

			// The name must encode to at most 30 bytes, or CopyTo throws and PutTable fails. A
			// shorter name stays NUL-padded, which ByteArray2String trims on read.
			System.Text.Encoding.Default.GetBytes(c.ColumnName).CopyTo(bn, 0);						// 30 байт
			s.Write(bn, 0, 30);
			SField f;
			Type ciType = c.DataType;
			// Types change on read-back: 'B' comes back as byte, 'W' as Int16, 'L' as int and 'D'
			// as double, whatever the source column was.
			if (ciType == typeof(byte) || ciType == typeof(bool))
			{
				f = new SField(c.ColumnName, 'B', offset, 1);
			}
			else if (ciType == typeof(ushort) || ciType == typeof(short) || ciType == typeof(char))
			{
				f = new SField(c.ColumnName, 'W', offset, 2);
			}
			else if (ciType == typeof(int) || ciType == typeof(uint) || ciType == typeof(Int64) || ciType == typeof(UInt64))
			{
				f = new SField(c.ColumnName, 'L', offset, 4);
			}
			else if (ciType == typeof(double) || ciType == typeof(decimal) || ciType == typeof(float))
			{
				f = new SField(c.ColumnName, 'D', offset, 8);
			}
			else if (ciType == typeof(string))
			{
                if (bUnicode)
                {
                    // One byte beyond the text is added and the total is capped at 255. For
                    // example, MaxLength 20 gives 41 bytes for 'U' and 21 for 'C'. MaxLength is -1
                    // unless set, which gives the 255 cap for both.
                    f = new SField(c.ColumnName, 'U', offset, Convert.ToByte((c.MaxLength >= 0 && (c.MaxLength*2 + 1) < 255) ? c.MaxLength*2 + 1 : 255));
                }
                else
                {
                    f = new SField(c.ColumnName, 'C', offset, Convert.ToByte((c.MaxLength >= 0 && (c.MaxLength + 1) < 255) ? c.MaxLength + 1 : 255));
                }
			}
			else if (ciType == typeof(DateTime))
			{
				f = new SField(c.ColumnName, 'T', offset, 8);
			}
			else
			{
                f = new SField(c.ColumnName, 'U', offset, Convert.ToByte((c.MaxLength >= 0 && (c.MaxLength) < 255) ? c.MaxLength : 255));
			}
			// Type and length each take a 2-byte slot: the letter or byte plus '\n', each written
			// as one byte. So 30 + 2 + 2 + 2 gives the 36 bytes that SField reads.
			s.Write(f.Type);
			s.Write('\n');
			s.Write(f.Offset);			// 4 байта. Смещение от начала записи до указанного поля.
			s.Write(f.FieldLength);		// 5 байт.
			s.Write('\n');
			fieldList.Add(f);
			offset += f.FieldLength;
		}

		// Формируем остаток заголовка
		if (padding > 0)
		{
			byte[] temp = new byte[padding];
			s.Write(temp, 0, padding);						// Зарезервированное место (padding),если есть
		}
		s.Close();
		rowsize = offset;
		return buff;
	}

    /// <summary>
    /// Opening a file overwrites fs and head, and SHeader writes the file's version into ver.
    /// </summary>
    public DataTable GetData(string tablename)
	{
		fs = System.IO.File.Open(tablename, FileMode.Open, FileAccess.Read, FileShare.Read);
        head = new SHeader(ref fs, ref ver);
		// This must follow the header read, since descriptors begin at position 72.
		GetFieldList();
		DataTable dt = new DataTable();
		CreateColumns(ref dt);
		BinaryReader br = new BinaryReader(fs);
		for (int i = 0; i < head.RecordCount; i++)
		{
			// fspos is the position within the current record. Each seek moves on from there to
			// the field offset, so the first seek skips the deletion mark.
			long fspos = 0;
			DataRow dr = dt.NewRow();
			for (int f = 0; f < fieldList.Count; f++)
			{
				SField curfield = (SField)fieldList[f];
				// Перемещаемся вперед к соответствующему полю
				fs.Seek(curfield.Offset - fspos, SeekOrigin.Current);
				fspos += curfield.Offset - fspos;
				byte[] c = new byte[curfield.FieldLength];
				fspos += c.Length;
				// At the end of the file ReadBytes returns fewer bytes, and the conversions below
				// throw.
				c = br.ReadBytes(curfield.FieldLength);
				switch(curfield.Type)
				{
					case 'I':dr[f] = BitConverter.ToInt32(c, 0);
						break;
					case 'D':dr[f] = BitConverter.ToDouble(c, 0);
						break;
					case 'W':dr[f] = BitConverter.ToInt16(c, 0);
						break;
					case 'B':dr[f] = (byte)c[0];
						break;
					case 'C':dr[f] = ByteArray2String(c);
						break;
					case 'L':dr[f] = BitConverter.ToInt32(c, 0);
						break;
					case 'T':
						double d = BitConverter.ToDouble(c, 0);
						// OA values up to 2 move forward two days, and negative values shift too.
						// For example, 0 from a zeroed field becomes 1 January 1900.
						if (d <= 2)
						{
							d += 2;
						}
						dr[f] = DateTime.FromOADate(d);
						break;
                    case 'U':
                        dr[f] = ByteArrayU2String(c);
                        break;
					// An unknown type letter leaves the cell DBNull.
					default:
						break;
				}
			}
			// There is no seek to RecordLen, so the next record is taken to start right after the
			// last field. This matches files from PutTable, whose fields are contiguous.
			dt.Rows.Add(dr);
		}
		if (fs != null)
		{
			fs.Close();
			fs.Dispose();
		}
		return dt;
	}
	
	/// <summary>
	/// Метод читает список полей во внутренний список объектов SField класса STDBase
	/// </summary>
	private void GetFieldList()
	{
		// Reads descriptors from position 72 up to the first record. For example, FirstRecordPos
		// 180 gives 3 fields.
		fieldList = new ArrayList();
		while(fs.Position < head.FirstRecordPos - 1)
		{
			fieldList.Add(new SField(ref fs));
		}
	}

	/// <summary>
	/// Метод, который создаёт столбец (для ADO.NET) для таблицы
	/// </summary>
	/// <param name="dt">Таблица, куда записывается столбец</param>
	private void CreateColumns(ref DataTable dt)
	{
		for (int i = 0; i < fieldList.Count; i++)
		{
			SField field = (SField)fieldList[i];
			switch(field.Type)
			{
				case 'I' :dt.Columns.Add(field.FieldName, typeof (int));
					break;
				case 'D':dt.Columns.Add(field.FieldName, typeof (double));
					break;
				case 'W':dt.Columns.Add(field.FieldName, typeof (Int16));
					break;
				case 'B':dt.Columns.Add(field.FieldName, typeof (byte));
					break;
				case 'C':dt.Columns.Add(field.FieldName, typeof (string));
					break;
				case 'L':dt.Columns.Add(field.FieldName, typeof (int));
					break;
				case 'T':dt.Columns.Add(field.FieldName, typeof (DateTime));
					break;
                case 'U':dt.Columns.Add(field.FieldName, typeof (string));
                    break;
				default :dt.Columns.Add(field.FieldName, typeof (string));
					break;
			}
		}
	}

	#region ПОЗАИМСТВОВАННЫЕ ПРАВИЛА КОНВЕРТИРОВАНИЯ
	/// <summary>
	/// ByteArray2String
	/// </summary>
	public static String ByteArray2String(byte bt)
	{
		byte[] tmp = new byte[1];
		tmp[0] = bt;
		return System.Text.Encoding.Default.GetString(tmp);
	}
	
	/// <summary>
	/// Метод для конвертирования массива байтов в строку
	/// </summary>
	/// <param name="arr">Исходный массив байтов</param>
	/// <returns>Строку</returns>
	public static String ByteArray2String(byte[] arr)
	{
		// Подбираем длину выходящей строки (Делается это для защиты от лишних символов, попадающих в конец строки)
        String tmp = System.Text.Encoding.Default.GetString(arr);
        // end is the byte index of the first NUL, so a multi-byte default code page (UTF-8) keeps
        // the whole text. For example, abc followed by NULs gives end 3 and the text abc.
        int end = Array.IndexOf(arr, (byte)0);
        // No NUL means the field was full, so the whole decode is returned.
        if (end < 0)
            return tmp;
        return System.Text.Encoding.Default.GetString(arr, 0, end);
	}

    /// <summary>
    /// Метод для конвертирования массива байтов в строку
    /// </summary>
    /// <param name="arr">Исходный массив байтов</param>
    /// <returns>Строку</returns>
    public static String ByteArrayU2String(byte[] arr)
    {
        // Подбираем длину выходящей строки (Делается это для защиты от лишних символов, попадающих в конец строки)
        String tmp = System.Text.Encoding.Unicode.GetString(arr);
        int end = tmp.IndexOf("\0");
        if (end < 0)
            return tmp;
        // end counts UTF-16 chars, so end * 2 bytes are kept. For example, AB followed by NULs
        // gives end 2 and 4 bytes.
        return System.Text.Encoding.Unicode.GetString(arr, 0, end * 2);
    }
 
	/// <summary>
	/// Метод для конвертирования строки в массив байтов
	/// </summary>
	/// <param name="str">Исходная строка</param>
	/// <returns>Массив байтов</returns>
	public static byte[] String2ByteArray(String str)
	{
		return System.Text.Encoding.Default.GetBytes(str);
	}

	/// <summary>
	/// Метод для преобразования int непонятно к какому формату в int формата Би синдрома
	/// </summary>
    public static UInt32 Small2Big(UInt32 longValue)
	{
		// Reverses the byte order, so 0x12345678 becomes 0x78563412.
		byte[] tmp = BitConverter.GetBytes(longValue);
		Array.Reverse(tmp);
		return BitConverter.ToUInt32(tmp, 0);
	}

    public static UInt16 Small2Big(UInt16 longValue)
	{
		// Reverses the byte order, so 0x1234 becomes 0x3412.
		byte[] tmp = BitConverter.GetBytes(longValue);
		Array.Reverse(tmp);
		return BitConverter.ToUInt16(tmp, 0);
	}
	#endregion // КОНЕЦ ПОЗАИМСТВОВАННЫХ ПРАВИЛ КОНВЕРТИРОВАНИЯ
}
}

namespace ass_base
{
	public enum FieldType
	{
		Unknown,
		Byte,
		Integer,
		Word,
		DWord,
		Double,
		Char, // Строка
		DateTime,
        UnicodeChar,    // Unicode строка
    }

    public enum DBVersionType
    {
        DBTypeUnknown,
        DBTypeMismatch,
        DBIsElder,
        DBIsNewer,
        DBIsOK,
        DBAndAppTypeUnknown
    }
}
