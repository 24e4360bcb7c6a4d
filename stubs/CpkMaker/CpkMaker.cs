// Stands in for CpkMaker.dll, which no registry serves: packs files into a CPK archive and
// reads, checks and extracts one. Its archive layout is its own: a header, the directory
// tables, then the file data.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CriCpkMaker
{
    /// <summary> Result of one Execute step </summary>
    public enum Status
    {
        END,
        ERROR,
        BUSY
    }

    /// <summary> One entry of the contents list </summary>
    public class CFileData
    {
        public string FilePath { get; internal set; }
        public uint FileId { get; internal set; }
        public string VirtualFilePath { get; internal set; }
        public ulong Filesize { get; internal set; }
        public ulong Extractsize { get; internal set; }
        public double CompressPercentage { get; internal set; }
        public string DateTimeString { get; internal set; }
        public bool IsCompressed { get; internal set; }
        public bool Burned { get; internal set; }
        /// <summary> Path inside the archive, "/"-separated, no leading separator </summary>
        internal string ContentPath;
        internal long Offset;
        internal DateTime Date;
    }

    /// <summary> The contents list </summary>
    public class CFileDatas
    {
        public List<CFileData> FileData = new List<CFileData>();

        public int Count
        {
            get { return FileData.Count; }
        }

        public ulong ContentsSize
        {
            get
            {
                ulong size = 0;
                foreach (CFileData f in FileData)
                {
                    size += f.Extractsize;
                }
                return size;
            }
        }
    }

    /// <summary> Working buffers handed to the maker in safe mode </summary>
    public class CExternalBuffer : IDisposable
    {
        byte[][] m_buffers;

        public bool SetBuffers(int size0, int size1, int size2)
        {
            try
            {
                m_buffers = new byte[][] { new byte[size0], new byte[size1], new byte[size2] };
                return true;
            }
            catch (OutOfMemoryException)
            {
                m_buffers = null;
                return false;
            }
        }

        public void Dispose()
        {
            m_buffers = null;
        }
    }

    public class CpkMaker
    {
        const uint Magic = 0x4B504357; /* "WCPK" */
        enum Work { None, Build, Extract }

        CFileDatas m_files = new CFileDatas();
        Work m_work;
        int m_step;
        string m_current;
        string m_cpk_path;
        string m_extract_dir;
        FileStream m_stream;
        Stopwatch m_watch = new Stopwatch();

        public string BaseDirectory { get; set; }
        public string Comment { get; set; }
        public string ToolVersion { get; set; }
        public uint DataAlign { get; set; }
        public bool Mask { get; set; }
        public bool ForceCompress { get; set; }
        public bool EnableToc { get; set; }
        public bool EnableEtoc { get; set; }
        public bool EnableItoc { get; set; }
        public string ErrorMessage { get; private set; }
        public string WorkingMessage { get; private set; }

        public CFileDatas FileDatas
        {
            get { return m_files; }
        }

        /// <param name="normal">false in safe mode; the stand-in needs no working buffers of its own</param>
        public CpkMaker(bool normal)
        {
            Comment = "";
            ToolVersion = "";
            DataAlign = 1;
            EnableToc = true;
        }

        public static string GetDllVersionString()
        {
            return typeof(CpkMaker).Assembly.GetName().Version.ToString();
        }

        public void ClearFile()
        {
            m_files.FileData.Clear();
        }

        public void AddFile(string localPath, string contentPath, uint id)
        {
            CFileData f = new CFileData();
            f.FilePath = localPath;
            f.FileId = id;
            SetContentPath(f, contentPath);
            f.Date = File.GetLastWriteTime(localPath);
            f.DateTimeString = f.Date.ToString("yyyy/MM/dd HH:mm:ss");
            f.Extractsize = (ulong)new FileInfo(localPath).Length;
            m_files.FileData.Add(f);
        }

        static void SetContentPath(CFileData f, string contentPath)
        {
            f.ContentPath = contentPath.Replace('\\', '/').TrimStart('/');
            int i = f.ContentPath.LastIndexOf('/');
            f.VirtualFilePath = (i < 0) ? "" : f.ContentPath.Substring(0, i);
        }

        /// <summary> Removes the entry whose content path is given, with either separator </summary>
        public void DeleteFile(string contentPath)
        {
            string path = contentPath.Replace('\\', '/').TrimStart('/');
            int i = m_files.FileData.FindIndex(f => f.ContentPath == path);
            if (i >= 0)
            {
                m_files.FileData.RemoveAt(i);
            }
        }

        public void StartToBuild(string path)
        {
            m_cpk_path = path;
            Begin(Work.Build);
        }

        public void StartToExtract(string folder)
        {
            m_extract_dir = folder;
            Begin(Work.Extract);
        }

        void Begin(Work work)
        {
            Stop();
            m_work = work;
            m_step = 0;
            ErrorMessage = "";
            WorkingMessage = "";
            m_watch.Reset();
            m_watch.Start();
        }

        /// <summary> Does one step of the build or the extract </summary>
        public Status Execute()
        {
            try
            {
                Status ret = (m_work == Work.Build) ? BuildStep() : ExtractStep();
                if (ret == Status.END)
                {
                    m_work = Work.None;
                    m_watch.Stop();
                }
                return ret;
            }
            catch (Exception e)
            {
                ErrorMessage = m_current + " : " + e.Message;
                Stop();
                return Status.ERROR;
            }
        }

        Status BuildStep()
        {
            if (m_stream == null)
            {
                m_current = m_cpk_path;
                WorkingMessage = "Creating " + m_cpk_path;
                m_stream = new FileStream(m_cpk_path, FileMode.Create);
                m_stream.Position = Align(Head().Length);
                return Status.BUSY;
            }
            if (m_step < m_files.Count)
            {
                CFileData f = m_files.FileData[m_step];
                m_current = f.FilePath;
                WorkingMessage = "Packing " + f.ContentPath;
                byte[] data = File.ReadAllBytes(f.FilePath);
                byte[] packed = ForceCompress ? Deflate(data) : data;
                f.IsCompressed = packed.Length < data.Length;
                if (f.IsCompressed == false)
                {
                    packed = data;
                }
                f.Offset = Align(m_stream.Position);
                m_stream.Position = f.Offset;
                m_stream.Write(packed, 0, packed.Length);
                f.Filesize = (ulong)packed.Length;
                f.Extractsize = (ulong)data.Length;
                f.CompressPercentage = (data.Length == 0) ? 100 : packed.Length * 100.0 / data.Length;
                m_step++;
                return Status.BUSY;
            }
            m_current = m_cpk_path;
            byte[] head = Head();
            m_stream.Position = 0;
            m_stream.Write(head, 0, head.Length);
            m_stream.Close();
            m_stream = null;
            foreach (CFileData f in m_files.FileData)
            {
                f.Burned = true;
            }
            return Status.END;
        }

        Status ExtractStep()
        {
            if (m_step >= m_files.Count)
            {
                return Status.END;
            }
            CFileData f = m_files.FileData[m_step];
            string path = Path.Combine(m_extract_dir, f.ContentPath);
            m_current = path;
            WorkingMessage = "Extracting " + f.ContentPath;
            ExtractFile(m_step, path);
            m_step++;
            return (m_step >= m_files.Count) ? Status.END : Status.BUSY;
        }

        /// <summary> Writes one entry of the archive, decompressed, to a file </summary>
        public void ExtractFile(int index, string path)
        {
            CFileData f = m_files.FileData[index];
            byte[] data;
            using (BinaryReader r = new BinaryReader(File.OpenRead(m_cpk_path)))
            {
                r.BaseStream.Position = f.Offset;
                data = r.ReadBytes((int)f.Filesize);
            }
            if (f.IsCompressed == true)
            {
                MemoryStream output = new MemoryStream();
                using (DeflateStream d = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                {
                    d.CopyTo(output);
                }
                data = output.ToArray();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, data);
        }

        /// <summary> Abandons a build or an extract; a partial archive is removed </summary>
        public void Stop()
        {
            if (m_stream != null)
            {
                m_stream.Close();
                m_stream = null;
                File.Delete(m_cpk_path);
            }
            m_work = Work.None;
            m_watch.Stop();
        }

        public double GetProgress()
        {
            if (m_work == Work.None)
            {
                return 100;
            }
            // A build has one more step to open the archive and one to write the tables.
            int total = m_files.Count + ((m_work == Work.Build) ? 2 : 0);
            int done = m_step + ((m_work == Work.Build && m_stream != null) ? 1 : 0);
            return (total == 0) ? 100 : done * 100.0 / total;
        }

        public string GetElapsedTimeString()
        {
            return m_watch.Elapsed.ToString(@"hh\:mm\:ss");
        }

        public string GetRemainTimeString()
        {
            double progress = GetProgress();
            if (progress <= 0)
            {
                return "--:--:--";
            }
            TimeSpan remain = TimeSpan.FromTicks((long)(m_watch.Elapsed.Ticks * (100 - progress) / progress));
            return remain.ToString(@"hh\:mm\:ss");
        }

        long Align(long position)
        {
            long align = Math.Max(DataAlign, 1u);
            return (position + align - 1) / align * align;
        }

        static byte[] Deflate(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (DeflateStream d = new DeflateStream(output, CompressionMode.Compress))
            {
                d.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        /// <summary> XORs the directory tables with a running key; applied twice it restores them </summary>
        static void Scramble(byte[] table)
        {
            byte key = 0x5A;
            for (int i = 0; i < table.Length; i++)
            {
                table[i] ^= key;
                key = (byte)(key * 13 + 7);
            }
        }

        /// <summary> The header and the directory tables </summary>
        byte[] Head()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8);
            foreach (CFileData f in m_files.FileData)
            {
                w.Write(f.Offset);
                w.Write(f.Filesize);
                w.Write(f.Extractsize);
                w.Write(f.IsCompressed);
                if (EnableToc) w.Write(f.ContentPath);
                if (EnableEtoc) w.Write(f.Date.ToBinary());
                if (EnableItoc) w.Write(f.FileId);
            }
            byte[] table = ms.ToArray();
            if (Mask)
            {
                Scramble(table);
            }

            ms = new MemoryStream();
            w = new BinaryWriter(ms, Encoding.UTF8);
            w.Write(Magic);
            w.Write((byte)((EnableToc ? 1 : 0) | (EnableEtoc ? 2 : 0) | (EnableItoc ? 4 : 0) | (Mask ? 8 : 0)));
            w.Write(DataAlign);
            w.Write(m_files.Count);
            w.Write(Comment ?? "");
            w.Write(ToolVersion ?? "");
            w.Write(table.Length);
            w.Write(table);
            return ms.ToArray();
        }

        /// <summary> Reads an archive written by the build back into FileDatas </summary>
        /// <returns>false for a file that is not one</returns>
        public bool AnalyzeCpkFile(string path)
        {
            try
            {
                using (BinaryReader r = new BinaryReader(File.OpenRead(path), Encoding.UTF8))
                {
                    if (r.ReadUInt32() != Magic)
                    {
                        return false;
                    }
                    byte flags = r.ReadByte();
                    uint align = r.ReadUInt32();
                    int count = r.ReadInt32();
                    string comment = r.ReadString();
                    string tool = r.ReadString();
                    byte[] table = r.ReadBytes(r.ReadInt32());
                    if ((flags & 8) != 0)
                    {
                        Scramble(table);
                    }

                    BinaryReader t = new BinaryReader(new MemoryStream(table), Encoding.UTF8);
                    List<CFileData> list = new List<CFileData>();
                    for (int i = 0; i < count; i++)
                    {
                        CFileData f = new CFileData();
                        f.Offset = t.ReadInt64();
                        f.Filesize = t.ReadUInt64();
                        f.Extractsize = t.ReadUInt64();
                        f.IsCompressed = t.ReadBoolean();
                        string name = ((flags & 1) != 0) ? t.ReadString() : null;
                        f.DateTimeString = ((flags & 2) != 0) ? DateTime.FromBinary(t.ReadInt64()).ToString("yyyy/MM/dd HH:mm:ss") : "";
                        f.FileId = ((flags & 4) != 0) ? t.ReadUInt32() : (uint)i;
                        if (f.Offset < 0 || f.Offset + (long)f.Filesize > r.BaseStream.Length)
                        {
                            return false;
                        }
                        // Without names an entry is known by its ID.
                        SetContentPath(f, name ?? f.FileId.ToString());
                        f.FilePath = f.ContentPath;
                        f.CompressPercentage = (f.Extractsize == 0) ? 100 : f.Filesize * 100.0 / f.Extractsize;
                        f.Burned = true;
                        list.Add(f);
                    }

                    EnableToc = (flags & 1) != 0;
                    EnableEtoc = (flags & 2) != 0;
                    EnableItoc = (flags & 4) != 0;
                    Mask = (flags & 8) != 0;
                    DataAlign = align;
                    Comment = comment;
                    ToolVersion = tool;
                    m_files.FileData = list;
                    m_cpk_path = path;
                    BaseDirectory = Path.GetDirectoryName(Path.GetFullPath(path));
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary> Writes a C header that defines each entry's ID </summary>
        public void ExportHeader(string path)
        {
            using (StreamWriter w = new StreamWriter(path))
            {
                w.WriteLine("/* File IDs of " + Path.GetFileName(m_cpk_path) + " */");
                foreach (CFileData f in m_files.FileData)
                {
                    StringBuilder name = new StringBuilder("ID_");
                    foreach (char c in f.ContentPath.ToUpperInvariant())
                    {
                        name.Append(char.IsLetterOrDigit(c) ? c : '_');
                    }
                    w.WriteLine("#define " + name + " (" + f.FileId + ")");
                }
            }
        }

        /// <summary> A few lines on the archive; the stand-in writes the same for any options </summary>
        public string GetCpkInformationString(bool option1, bool option2)
        {
            int compressed = m_files.FileData.FindAll(f => f.IsCompressed).Count;
            StringBuilder s = new StringBuilder();
            s.AppendLine("CPK File : " + m_cpk_path);
            s.AppendLine("File Size : " + new FileInfo(m_cpk_path).Length.ToString("N0") + " bytes");
            s.AppendLine("Files : " + m_files.Count.ToString("N0"));
            s.AppendLine("Data Align : " + DataAlign);
            s.AppendLine("Tables : " + (EnableToc ? "TOC " : "") + (EnableEtoc ? "ETOC " : "") + (EnableItoc ? "ITOC" : ""));
            s.AppendLine("Mask : " + (Mask ? "Yes" : "No"));
            s.AppendLine("Compressed Files : " + compressed.ToString("N0"));
            s.Append("Contents Size : " + m_files.ContentsSize.ToString("N0") + " bytes");
            return s.ToString();
        }
    }
}
