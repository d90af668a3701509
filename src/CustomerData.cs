/*
 * Typed DataSet holding customer notes in a single Note table, filled from server XML. FromXml
 * reads the text into the table by element and column name. NoteDataTable supplies the columns and
 * makes every row it creates a NoteRow, whose properties read and write those columns and map
 * DBNull to a default value.
 */
using System;
using System.Data;
using System.IO;

namespace LiveSupport
{
    /// <summary>
    /// 客户备注数据集：表 Note，每行一条备注。
    /// 服务器以无命名空间的 XML 发送：
    /// &lt;CustomerData&gt;&lt;Note&gt;&lt;NoteId/&gt;&lt;UserId/&gt;&lt;NoteText/&gt;&lt;AgentUserId/&gt;&lt;AgentName/&gt;&lt;NoteTime/&gt;&lt;/Note&gt;...&lt;/CustomerData&gt;
    /// </summary>
    public class CustomerData : DataSet
    {
        private NoteDataTable tableNote;

        public CustomerData()
        {
            // The set name matches the XML root element, and the table and column names match the
            // child elements; this is how ReadXml places the data.
            this.DataSetName = "CustomerData";
            this.tableNote = new NoteDataTable();
            this.Tables.Add(this.tableNote);
        }

        /// <summary>
        /// 备注表。
        /// </summary>
        public NoteDataTable Note
        {
            get { return this.tableNote; }
        }

        /// <summary>
        /// 读入服务器发来的备注 XML，按本数据集的结构填表，其余内容忽略。
        /// </summary>
        public void FromXml(string xml)
        {
            // Null or empty text leaves the table unchanged.
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            using (StringReader reader = new StringReader(xml))
            {
                // IgnoreSchema skips any inline schema and drops elements that match no table or
                // column. Rows are appended to existing ones, and since there is no primary key,
                // reading the same XML twice duplicates every note. Text that does not convert to
                // a column type, such as a non-integer NoteId, makes ReadXml throw.
                this.ReadXml(reader, XmlReadMode.IgnoreSchema);
            }
        }

        /// <summary>
        /// 备注表：NoteId、UserId、NoteText、AgentUserId、AgentName、NoteTime。
        /// </summary>
        public class NoteDataTable : DataTable
        {
            private DataColumn columnNoteId;
            private DataColumn columnUserId;
            private DataColumn columnNoteText;
            private DataColumn columnAgentUserId;
            private DataColumn columnAgentName;
            private DataColumn columnNoteTime;

            public NoteDataTable()
                : base("Note")
            {
                // NoteId and NoteTime are typed columns, so their XML text is converted to int and
                // DateTime on read; the other four are strings.
                this.columnNoteId = this.Columns.Add("NoteId", typeof(int));
                this.columnUserId = this.Columns.Add("UserId", typeof(string));
                this.columnNoteText = this.Columns.Add("NoteText", typeof(string));
                this.columnAgentUserId = this.Columns.Add("AgentUserId", typeof(string));
                this.columnAgentName = this.Columns.Add("AgentName", typeof(string));
                this.columnNoteTime = this.Columns.Add("NoteTime", typeof(DateTime));
            }

            /// <summary>
            /// Counts all rows, including rows marked deleted but not yet accepted.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            public NoteRow this[int index]
            {
                // The cast holds because NewRowFromBuilder creates a NoteRow for every row of this
                // table.
                get { return (NoteRow)this.Rows[index]; }
            }

            internal DataColumn NoteIdColumn { get { return this.columnNoteId; } }
            internal DataColumn UserIdColumn { get { return this.columnUserId; } }
            internal DataColumn NoteTextColumn { get { return this.columnNoteText; } }
            internal DataColumn AgentUserIdColumn { get { return this.columnAgentUserId; } }
            internal DataColumn AgentNameColumn { get { return this.columnAgentName; } }
            internal DataColumn NoteTimeColumn { get { return this.columnNoteTime; } }

            public NoteRow NewNoteRow()
            {
                return (NoteRow)this.NewRow();
            }

            public void AddNoteRow(NoteRow row)
            {
                // The row must come from NewNoteRow on this same table; a row already added, or
                // one from another table, makes Rows.Add throw.
                this.Rows.Add(row);
            }

            protected override DataTable CreateInstance()
            {
                // Clone and Copy call this, so copies stay NoteDataTable and keep typed rows.
                return new NoteDataTable();
            }

            protected override Type GetRowType()
            {
                return typeof(NoteRow);
            }

            /// <summary>
            /// Every NewRow, ReadXml and copy goes through here, so each row is a NoteRow and the
            /// casts in the indexer and NewNoteRow succeed.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new NoteRow(builder);
            }
        }

        /// <summary>
        /// 一条客户备注。空值读作 0、空串或 DateTime.MinValue。
        /// </summary>
        public class NoteRow : DataRow
        {
            private NoteDataTable tableNote;

            internal NoteRow(DataRowBuilder builder)
                : base(builder)
            {
                // Caches the owning table so the properties can reach its column objects.
                this.tableNote = (NoteDataTable)this.Table;
            }

            public int NoteId
            {
                // DBNull reads as 0, so a stored 0 and a missing id look the same.
                get { return this.IsNull(this.tableNote.NoteIdColumn) ? 0 : (int)this[this.tableNote.NoteIdColumn]; }
                set { this[this.tableNote.NoteIdColumn] = value; }
            }

            public string UserId
            {
                get { return this.GetString(this.tableNote.UserIdColumn); }
                set { this[this.tableNote.UserIdColumn] = value; }
            }

            public string NoteText
            {
                get { return this.GetString(this.tableNote.NoteTextColumn); }
                set { this[this.tableNote.NoteTextColumn] = value; }
            }

            public string AgentUserId
            {
                get { return this.GetString(this.tableNote.AgentUserIdColumn); }
                set { this[this.tableNote.AgentUserIdColumn] = value; }
            }

            public string AgentName
            {
                get { return this.GetString(this.tableNote.AgentNameColumn); }
                set { this[this.tableNote.AgentNameColumn] = value; }
            }

            public DateTime NoteTime
            {
                get { return this.IsNull(this.tableNote.NoteTimeColumn) ? DateTime.MinValue : (DateTime)this[this.tableNote.NoteTimeColumn]; }
                set { this[this.tableNote.NoteTimeColumn] = value; }
            }

            /// <summary>
            /// Shared by the four string properties: DBNull becomes string.Empty, so an empty value
            /// and a missing one look the same.
            /// </summary>
            private string GetString(DataColumn column)
            {
                return this.IsNull(column) ? string.Empty : (string)this[column];
            }
        }
    }
}
