/*
 * Writes and reads an XML manifest that records the executable size, encryption flag, creation
 * time, user, CRC, a source flag, and the name, size and write time of each downloadable project
 * document. createManifest fills the size fields and streams WriteXml to a file, while
 * readManifest builds an instance through ReadXml. Both store an exception's message in error
 * instead of throwing.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections;
using System.IO;
using System.Text;
using QuickBuilder.QS;
using QuickBuilder.Project;
using Infragistics.Win.UltraWinTree;

namespace QuickBuilder.QS
{
	/// <summary>
	/// A QS Manifest
	/// </summary>
	public class QS4Manifest : IXmlSerializable {

		/// <summary>
		/// Used only by createManifest; instances built by readManifest leave it null.
		/// </summary>
		private readonly string filename;

		public long exeSize;
		public bool encrypted;
		public DateTime created;
		public string user;
		public MFileInfo[] files;
		/// <summary>
		/// Cleared only by readManifest when parsing fails.
		/// </summary>
		public bool valid = true;
		public long crc;
		public bool sourceIncluded;
		public string error;


		// to avoid blank files with default constructor
		private QS4Manifest() { }

		public QS4Manifest(string filename, bool encrypted) {
			this.filename = filename;
		    this.encrypted = encrypted;
		}

		/// <summary>
		/// FileMode.Create replaces any existing file. The size written is dsoSize + cexSize, plus
		/// cexSize % 8 when encrypted; for example, 1000 and 203 give 1203, or 1206 when encrypted.
		/// </summary>
		public bool createManifest(long dsoSize, long cexSize, long _crc, bool _sourceIncluded) {
			try {
				Stream stream = new FileStream(filename, FileMode.Create);
				XmlTextWriter writer = new XmlTextWriter(stream, Encoding.ASCII);

				exeSize = dsoSize + cexSize;
				if(encrypted) {
				 	exeSize += (cexSize%8);
				}
				crc = _crc;
				sourceIncluded = _sourceIncluded;
				
				WriteXml(writer);

				writer.Close();
				stream.Close();

				return true;
			} catch (Exception e) {
				error = e.Message;
				return false;
			}
		}

		/// <summary>
		/// DTDs are rejected and no resolver is used. On failure, the partly filled instance still
		/// comes back with valid false, so callers must check valid.
		/// </summary>
		public static QS4Manifest readManifest(Stream stream) {
			QS4Manifest result = new QS4Manifest();
			try {
				XmlTextReader reader = new XmlTextReader(stream);
				reader.DtdProcessing = DtdProcessing.Prohibit;
				reader.XmlResolver = null;
				result.ReadXml(reader);
				reader.Close();
				stream.Close();
			} catch (Exception e) {
				result.error = e.Message;
				result.valid = false;
			}
		    return result;
		} 

		#region XmlSerializable

		public System.Xml.Schema.XmlSchema GetSchema(){
			return null;
		}

		/// <summary>
		/// Elements must come in the order WriteXml writes them; crc and source are optional, and
		/// when absent they stay 0 and false.
		/// </summary>
		public void ReadXml(XmlReader reader) {
			reader.ReadStartElement("qbmanifest");
			encrypted = XmlConvert.ToBoolean( reader.ReadElementString("encrypted"));
			created = XmlConvert.ToDateTime(reader.ReadElementString("created"), XmlDateTimeSerializationMode.Utc);
			user = reader.ReadElementString("user");
			exeSize = XmlConvert.ToInt64(reader.ReadElementString("exesize"));
			files = readFileInfo("files", reader);
			if(reader.LocalName.Equals("crc")) {
				crc = XmlConvert.ToInt64(reader.ReadElementString("crc"));
			}
			if(reader.LocalName.Equals("source")) {
				sourceIncluded = XmlConvert.ToBoolean(reader.ReadElementString("source"));
			}
			reader.ReadEndElement();
		}

		public MFileInfo[] readFileInfo(string name, XmlReader r) {
			ArrayList fileInfos = new ArrayList();
			// test for null
			bool empty = r.IsEmptyElement;
			// An empty files element has no end tag, so one read consumes it, and an empty array
			// is returned.
			if(empty) {
				r.ReadElementString(name);
				return (MFileInfo[])fileInfos.ToArray(typeof(MFileInfo));
			}

			r.ReadStartElement(name);
			// Each entry is an i counter whose value is discarded, then an info block of name,
			// size and modified; the loop stops at the closing files tag.
			while(r.NodeType != XmlNodeType.EndElement) {
				r.ReadElementString("i");
				r.ReadStartElement("info");
				MFileInfo i = new MFileInfo();
				i.name = r.ReadElementString("name");
				i.size = XmlConvert.ToInt64(r.ReadElementString("size"));
				i.modified = XmlConvert.ToDateTime(r.ReadElementString("modified"), XmlDateTimeSerializationMode.Utc);
				fileInfos.Add(i);
				r.ReadEndElement();
			}
			r.ReadEndElement();
			return (MFileInfo[])fileInfos.ToArray(typeof(MFileInfo));
		}

		public void WriteXml(XmlWriter writer) {
			writer.WriteStartElement("qbmanifest");
			writer.WriteElementString("encrypted", XmlConvert.ToString(encrypted));
			// The written created and user values come from the clock and the Windows identity at
			// write time, not from the fields.
			writer.WriteElementString("created", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Utc));
			writer.WriteElementString("user", System.Security.Principal.WindowsIdentity.GetCurrent().Name);
			writer.WriteElementString("exesize", XmlConvert.ToString(exeSize));
			writeFileInfo("files", writer);
			writer.WriteElementString("crc", XmlConvert.ToString(crc));
			writer.WriteElementString("source", XmlConvert.ToString(sourceIncluded));
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Skips nodes not marked Download and files that cannot be read, so c counts only written
		/// entries and the indices run 0, 1, 2 without gaps.
		/// </summary>
		private static void writeFileInfo(string name, XmlWriter w) {
			w.WriteStartElement(name);
			TreeNodesCollection nodes = QBProject.Instance.DocPages.Nodes;
			int c = 0;
			for(int i=0;i<nodes.Count;i++) {
				DocumentNode n = nodes[i] as DocumentNode;
				if(!n.Download) {
					continue;
				}
				long size;
				DateTime modified;
				try {
					size = new FileInfo(n.FileReference).Length;
					modified = new FileInfo(n.FileReference).LastWriteTime;
				} catch (Exception) {
					continue;
				}
				w.WriteElementString("i", c.ToString());
				w.WriteStartElement("info");
				w.WriteElementString("name", Path.GetFileName(n.FileReference));
				w.WriteElementString("size", size.ToString());
				w.WriteElementString("modified", XmlConvert.ToString(modified, XmlDateTimeSerializationMode.Utc));
				w.WriteEndElement();
				c++;
			}
			w.WriteEndElement();
		}

		#endregion
	}

	public class MFileInfo {
		public string name;
		public long size;
		public DateTime modified;

	}


}
