/*
 * Maps reference IDs to genre and tone descriptions read from two XML spreadsheet resources
 * embedded in the assembly. Each table is built by LoadFromResource on first use through the
 * MetaGenre or MetaTone property and then kept in a static field, so every instance shares the
 * same two dictionaries and one lock guards their creation. FindMetaGenre and FindMetaTone are
 * plain lookups with different fallbacks: an unknown genre yields OtherGenre, an unknown tone
 * yields NotFound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Reflection;


namespace Zalnodor.Music.Database.DAP.WWN
{
    public class WWNMetaDesc
    {
        #region Inner Type

        /// <summary>
        /// Immutable ID and name pair; ToString renders it as "[ID,Name]", for example "[G1,Rock]".
        /// </summary>
        public class Info
        {
            public readonly string ID;

            public readonly string Name;

            public Info(string id, string name)
            {
                this.ID = id;
                this.Name = name;
            }

            public override string ToString()
            {
                return string.Format("[{0},{1}]", this.ID, this.Name);
            }
        }
        #endregion

        /// <summary>
        /// One lock shared by both lazy tables, so a thread loading one table blocks another thread
        /// loading the other until it finishes.
        /// </summary>
        private static object oLock = new object();

        private static Dictionary<string, Info> dictMetaGenre = null;

        private static Dictionary<string, Info> dictMetaTone = null;

        /// <summary>
        /// Returned by FindMetaTone for unknown keys; callers can test for it by reference.
        /// </summary>
        public static readonly Info NotFound = new Info(String.Empty, String.Empty);

        public static readonly Info OtherGenre = new Info("D   111", "Other");

        #region Methods

        /// <summary>
        /// Reads the resource named "&lt;assembly name&gt;.WWN.&lt;name&gt;" as a SpreadsheetML
        /// workbook. The first row is a header whose cell texts locate the d_id_ref, d_id and desc
        /// columns; each later row maps its d_id_ref value to an Info built from d_id and desc.
        /// </summary>
        private Dictionary<string, Info> LoadFromResource(string name)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();//当前Dll对应的程序集
            XmlDocument doc = new XmlDocument();
            string resName = string.Format("{0}.WWN.{1}", assembly.GetName().Name, name);
            using (Stream stream = assembly.GetManifestResourceStream(resName))
            {
                doc.Load(stream);
            }

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("x", "urn:schemas-microsoft-com:office:spreadsheet");
            int idIndex = -1, idDescIndex = -1, descIndex = -1;

            // Cell positions are counted among text nodes only, so a cell with no data text yields
            // no node and shifts later columns; rows need text in every cell up to the last column
            // used.
            XmlNodeList list = doc.DocumentElement.SelectNodes("x:Worksheet/x:Table/x:Row", nsmgr);
            {//Find all column index
                XmlNodeList element = list[0].SelectNodes("x:Cell/x:Data/text()", nsmgr);
                for (int i = 0; i < element.Count; i++)
                {
                    if (element[i].Value == "d_id_ref")
                        idIndex = i;
                    else if (element[i].Value == "d_id")
                        idDescIndex = i;
                    else if (element[i].Value == "desc")
                        descIndex = i;
                }
            }

            Dictionary<string, Info> dictDesc = new Dictionary<string, Info>();
            Dictionary<string, Info> dict = new Dictionary<string, Info>();
            // Starts at 1 to skip the header row.
            for (int i = 1; i < list.Count; i++)
            {
                XmlNodeList element = list[i].SelectNodes("x:Cell/x:Data/text()", nsmgr);
                string id = element[idIndex].Value;
                if (dict.ContainsKey(id))
                {
                    continue; // The first same ID_REFERENCE item is use.
                }

                string idDesc = element[idDescIndex].Value;
                string desc = element[descIndex].Value;
                Info info = null;
                // One Info is shared per d_id value, and the desc of the first row with that d_id
                // wins. Example: rows (A, G1, Rock) then (B, G1, Pop) map both A and B to the same
                // Info(G1, Rock).
                if (!dictDesc.ContainsKey(idDesc))
                {
                    info = new Info(idDesc, desc);
                    dictDesc.Add(idDesc, info);
                }
                else
                {
                    info = dictDesc[idDesc];
                }
                
                dict.Add(id, info);
            }

            return dict;
        }

        private Dictionary<string, Info> MetaGenre
        {
            get
            {
                // Double-checked test: the outer check skips the lock once the table exists, and
                // the inner one stops a thread that waited on the lock from loading the table a
                // second time.
                if (dictMetaGenre == null)
                {
                    lock (oLock)
                    {
                        if (dictMetaGenre == null)
                        {
                            dictMetaGenre = LoadFromResource("zalnodor_final_genre.xml");
                        }
                    }
                }

                return dictMetaGenre;
            }
        }

        private Dictionary<string, Info> MetaTone
        {
            get
            {
                if (dictMetaTone == null)
                {
                    lock (oLock)
                    {
                        if (dictMetaTone == null)
                        {
                            dictMetaTone = LoadFromResource("zalnodor_final_metatones.xml");
                        }
                    }
                }

                return dictMetaTone;
            }
        }

        /// <summary>
        /// Exact, case-sensitive key match with the dictionary's default comparer; a null key makes
        /// ContainsKey throw ArgumentNullException.
        /// </summary>
        public Info FindMetaGenre(string descIdStyle)
        {
            Dictionary<string, Info> dict =  this.MetaGenre;

            if (dict.ContainsKey(descIdStyle))
            {
                return dict[descIdStyle];
            }
            else
            {
                return WWNMetaDesc.OtherGenre;
            }
        }

        public Info FindMetaTone(string descIdTone)
        {
            Dictionary<string, Info> dict = this.MetaTone;

            if (dict.ContainsKey(descIdTone))
            {
                return dict[descIdTone];
            }
            else
            {
                return WWNMetaDesc.NotFound;
            }
        }

        #endregion
    }
}
