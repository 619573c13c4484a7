/*
 * Defines an in-memory DataSet with four tables (UpdateList, ThirdPartyFileList, CustomPatch and
 * FileList), each a DataTable subclass that builds its own columns and hands out its own row
 * class. The DataSet constructor creates one instance of each table and registers them in a fixed
 * order, so every table has its columns before any row is made. Rows come from the table's NewRow,
 * which calls back into NewRowFromBuilder to return the typed row; that row caches its parent
 * table and reads and writes each value through the column objects the table exposes. Nothing here
 * reads from or writes to storage; callers fill and consume the rows.
 */
namespace AutoUpdate2
{
    /// <summary>
    /// Typed DataSet, in the layout the DataSet designer generates, holding only the tables,
    /// columns and members the program uses.
    /// </summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AutoUpdateCollection : global::System.Data.DataSet
    {
        /// <summary>
        /// The four table fields are set once, in InitClass during construction, and never
        /// reassigned, so the properties below always return the same instances that the Tables
        /// collection holds.
        /// </summary>
        private UpdateListDataTable tableUpdateList;

        private ThirdPartyFileListDataTable tableThirdPartyFileList;

        private CustomPatchDataTable tableCustomPatch;

        private FileListDataTable tableFileList;

        public AutoUpdateCollection()
        {
            // BeginInit and EndInit bracket the setup so that adding the tables counts as
            // initialisation; InitClass must run between them, and before any caller touches a
            // table property.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Browsable(false) keeps the table out of the property grid, and Content visibility makes
        /// the designer serialize the table's contents instead of assigning this property, which
        /// has no setter.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public UpdateListDataTable UpdateList
        {
            get
            {
                return this.tableUpdateList;
            }
        }

        /// <summary>
        /// Same pattern as UpdateList; returns the second table added in InitClass.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public ThirdPartyFileListDataTable ThirdPartyFileList
        {
            get
            {
                return this.tableThirdPartyFileList;
            }
        }

        /// <summary>
        /// Returns the third table added in InitClass.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public CustomPatchDataTable CustomPatch
        {
            get
            {
                return this.tableCustomPatch;
            }
        }

        /// <summary>
        /// Returns the last of the four tables, which sits at index 3 of Tables.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public FileListDataTable FileList
        {
            get
            {
                return this.tableFileList;
            }
        }

        /// <summary>
        /// Sets the DataSet name and XML namespace used when the set is written or read as XML,
        /// turns on constraint checking, then creates and adds the four tables; the add order fixes
        /// their indexes in Tables (UpdateList 0, ThirdPartyFileList 1, CustomPatch 2, FileList 3),
        /// so any code that reaches a table by index depends on this order.
        /// </summary>
        private void InitClass()
        {
            this.DataSetName = "AutoUpdateCollection";
            this.Namespace = "http://tempuri.org/AutoUpdateCollection.xsd";
            // Set before the tables exist, so it covers every table added afterwards; the tables
            // here declare no keys or relations, so it only takes effect for constraints added
            // later.
            this.EnforceConstraints = true;
            this.tableUpdateList = new UpdateListDataTable();
            base.Tables.Add(this.tableUpdateList);
            this.tableThirdPartyFileList = new ThirdPartyFileListDataTable();
            base.Tables.Add(this.tableThirdPartyFileList);
            this.tableCustomPatch = new CustomPatchDataTable();
            base.Tables.Add(this.tableCustomPatch);
            this.tableFileList = new FileListDataTable();
            base.Tables.Add(this.tableFileList);
        }

        /// <summary>
        /// Represents the strongly named DataTable class.
        /// </summary>
        [global::System.Serializable()]
        public partial class UpdateListDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable
        {
            /// <summary>
            /// Each column field is assigned exactly once in InitClass and is exposed through the
            /// matching Column property below.
            /// </summary>
            private global::System.Data.DataColumn columnSelected;

            private global::System.Data.DataColumn columnVersion;

            private global::System.Data.DataColumn columnVersionDisplay;

            private global::System.Data.DataColumn columnCP;

            private global::System.Data.DataColumn columnDatabasePatchPresent;

            /// <summary>
            /// Each *PatchPresent int column has a separate *PatchPresentDisplay string column;
            /// nothing here keeps a pair in step, so callers must set both values of a pair
            /// themselves.
            /// </summary>
            private global::System.Data.DataColumn columnDatabasePatchPresentDisplay;

            private global::System.Data.DataColumn columnFilePatchPresent;

            private global::System.Data.DataColumn columnFilePatchPresentDisplay;

            private global::System.Data.DataColumn columnReleaseDate;

            private global::System.Data.DataColumn columnDescription;

            private global::System.Data.DataColumn columnAutoUpdateVersion;

            private global::System.Data.DataColumn columnReleaseNotes;

            private global::System.Data.DataColumn columnWebCP;

            private global::System.Data.DataColumn columnStatus;

            public UpdateListDataTable()
            {
                // The table name is set before InitClass so the table is known as UpdateList
                // inside the DataSet and in any XML; BeginInit and EndInit bracket the column
                // setup, as in the DataSet constructor.
                this.TableName = "UpdateList";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// The Column accessors return the DataColumn objects built in InitClass; the row class
            /// indexes by these objects instead of by column name.
            /// </summary>
            public global::System.Data.DataColumn SelectedColumn
            {
                get
                {
                    return this.columnSelected;
                }
            }

            public global::System.Data.DataColumn VersionColumn
            {
                get
                {
                    return this.columnVersion;
                }
            }

            public global::System.Data.DataColumn VersionDisplayColumn
            {
                get
                {
                    return this.columnVersionDisplay;
                }
            }

            public global::System.Data.DataColumn CPColumn
            {
                get
                {
                    return this.columnCP;
                }
            }

            public global::System.Data.DataColumn DatabasePatchPresentColumn
            {
                get
                {
                    return this.columnDatabasePatchPresent;
                }
            }

            public global::System.Data.DataColumn DatabasePatchPresentDisplayColumn
            {
                get
                {
                    return this.columnDatabasePatchPresentDisplay;
                }
            }

            public global::System.Data.DataColumn FilePatchPresentColumn
            {
                get
                {
                    return this.columnFilePatchPresent;
                }
            }

            public global::System.Data.DataColumn FilePatchPresentDisplayColumn
            {
                get
                {
                    return this.columnFilePatchPresentDisplay;
                }
            }

            public global::System.Data.DataColumn ReleaseDateColumn
            {
                get
                {
                    return this.columnReleaseDate;
                }
            }

            public global::System.Data.DataColumn DescriptionColumn
            {
                get
                {
                    return this.columnDescription;
                }
            }

            public global::System.Data.DataColumn AutoUpdateVersionColumn
            {
                get
                {
                    return this.columnAutoUpdateVersion;
                }
            }

            public global::System.Data.DataColumn ReleaseNotesColumn
            {
                get
                {
                    return this.columnReleaseNotes;
                }
            }

            public global::System.Data.DataColumn WebCPColumn
            {
                get
                {
                    return this.columnWebCP;
                }
            }

            public global::System.Data.DataColumn StatusColumn
            {
                get
                {
                    return this.columnStatus;
                }
            }

            /// <summary>
            /// Typed indexer over Rows by position; the cast succeeds because every row the table
            /// creates comes from NewRowFromBuilder, and an index outside 0 to Count-1 throws from
            /// Rows.
            /// </summary>
            public UpdateListRow this[int index]
            {
                get
                {
                    return ((UpdateListRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Takes a row made by NewUpdateListRow that does not yet belong to a table; adding the
            /// same row twice, or a row that belongs to another table, throws ArgumentException.
            /// </summary>
            public void AddUpdateListRow(UpdateListRow row)
            {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Lets a foreach run directly over the table; rows come out typed as object, so the
            /// loop variable must be declared as UpdateListRow to reach the typed properties.
            /// </summary>
            public virtual global::System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// Builds the fourteen columns in this order, which is also their position in ItemArray
            /// and in XML output; the null argument means each column stores values and has no
            /// expression.
            /// </summary>
            private void InitClass()
            {
                this.columnSelected = new global::System.Data.DataColumn("Selected", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSelected);
                this.columnVersion = new global::System.Data.DataColumn("Version", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnVersion);
                this.columnVersionDisplay = new global::System.Data.DataColumn("VersionDisplay", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnVersionDisplay);
                this.columnCP = new global::System.Data.DataColumn("CP", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCP);
                this.columnDatabasePatchPresent = new global::System.Data.DataColumn("DatabasePatchPresent", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDatabasePatchPresent);
                this.columnDatabasePatchPresentDisplay = new global::System.Data.DataColumn("DatabasePatchPresentDisplay", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDatabasePatchPresentDisplay);
                this.columnFilePatchPresent = new global::System.Data.DataColumn("FilePatchPresent", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilePatchPresent);
                this.columnFilePatchPresentDisplay = new global::System.Data.DataColumn("FilePatchPresentDisplay", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilePatchPresentDisplay);
                // ReleaseDate is the only DateTime column; Selected, DatabasePatchPresent and
                // FilePatchPresent are int, and the rest are string.
                this.columnReleaseDate = new global::System.Data.DataColumn("ReleaseDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnReleaseDate);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnAutoUpdateVersion = new global::System.Data.DataColumn("AutoUpdateVersion", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAutoUpdateVersion);
                this.columnReleaseNotes = new global::System.Data.DataColumn("ReleaseNotes", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnReleaseNotes);
                this.columnWebCP = new global::System.Data.DataColumn("WebCP", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWebCP);
                this.columnStatus = new global::System.Data.DataColumn("Status", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStatus);
                // Only Selected (0) and Status (empty string) get defaults, so a new row has those
                // two filled and every other column holds DBNull until assigned; reading one of
                // those through a typed getter before it is set fails the cast with
                // InvalidCastException.
                this.columnSelected.DefaultValue = ((int)(0));
                this.columnStatus.DefaultValue = ((string)(""));
            }

            /// <summary>
            /// Creates a detached UpdateListRow with this table's columns and defaults; it is not
            /// in Rows until it is passed to AddUpdateListRow or Rows.Add.
            /// </summary>
            public UpdateListRow NewUpdateListRow()
            {
                return ((UpdateListRow)(this.NewRow()));
            }

            /// <summary>
            /// DataTable calls this whenever it creates a row, which is why NewRow hands back an
            /// UpdateListRow and the cast in NewUpdateListRow holds.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder)
            {
                return new UpdateListRow(builder);
            }

            /// <summary>
            /// Tells the base table which class its rows are, matching the type NewRowFromBuilder
            /// returns.
            /// </summary>
            protected override global::System.Type GetRowType()
            {
                return typeof(UpdateListRow);
            }
        }

        /// <summary>
        /// Represents the strongly named DataTable class.
        /// </summary>
        [global::System.Serializable()]
        public partial class ThirdPartyFileListDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable
        {
            /// <summary>
            /// Six columns; SizeDisplay has a field but no Column accessor and no row property, so
            /// it is reached through the DataRow indexer by name or position.
            /// </summary>
            private global::System.Data.DataColumn columnName;

            private global::System.Data.DataColumn columnCreatedOn;

            private global::System.Data.DataColumn columnLastModifiedOn;

            private global::System.Data.DataColumn columnSize;

            private global::System.Data.DataColumn columnStatus;

            private global::System.Data.DataColumn columnSizeDisplay;

            public ThirdPartyFileListDataTable()
            {
                // Table name is set before InitClass, the same sequence as in the other tables.
                this.TableName = "ThirdPartyFileList";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn NameColumn
            {
                get
                {
                    return this.columnName;
                }
            }

            public global::System.Data.DataColumn CreatedOnColumn
            {
                get
                {
                    return this.columnCreatedOn;
                }
            }

            public global::System.Data.DataColumn LastModifiedOnColumn
            {
                get
                {
                    return this.columnLastModifiedOn;
                }
            }

            public global::System.Data.DataColumn SizeColumn
            {
                get
                {
                    return this.columnSize;
                }
            }

            public global::System.Data.DataColumn StatusColumn
            {
                get
                {
                    return this.columnStatus;
                }
            }

            /// <summary>
            /// Creates the row with NewRow, fills all six columns at once through ItemArray, then
            /// adds it, so the row never sits half-filled in Rows. ItemArray assigns by position,
            /// so the argument order must match the column order in InitClass; for example a call
            /// with ("a.dll", created, modified, 2048, "", "2 KB") stores 2048 in Size and "2 KB"
            /// in SizeDisplay.
            /// </summary>
            public ThirdPartyFileListRow AddThirdPartyFileListRow(string Name, global::System.DateTime CreatedOn, global::System.DateTime LastModifiedOn, long Size, string Status, string SizeDisplay)
            {
                ThirdPartyFileListRow rowThirdPartyFileListRow = ((ThirdPartyFileListRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        Name, CreatedOn, LastModifiedOn, Size, Status, SizeDisplay};
                rowThirdPartyFileListRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowThirdPartyFileListRow);
                return rowThirdPartyFileListRow;
            }

            /// <summary>
            /// Same enumerator as UpdateList: rows come out as object and can be cast to
            /// ThirdPartyFileListRow.
            /// </summary>
            public virtual global::System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// This column order fixes the positions AddThirdPartyFileListRow writes to; inserting
            /// or reordering a column here would shift every later argument of that method.
            /// </summary>
            private void InitClass()
            {
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnCreatedOn = new global::System.Data.DataColumn("CreatedOn", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedOn);
                this.columnLastModifiedOn = new global::System.Data.DataColumn("LastModifiedOn", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastModifiedOn);
                // Size is long, so values beyond the int range, such as 3,000,000,000, fit; the
                // readable form lives separately in SizeDisplay.
                this.columnSize = new global::System.Data.DataColumn("Size", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSize);
                this.columnStatus = new global::System.Data.DataColumn("Status", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStatus);
                this.columnSizeDisplay = new global::System.Data.DataColumn("SizeDisplay", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSizeDisplay);
                // Only Status has a default; on a row from plain NewRow, Name, both dates, Size
                // and SizeDisplay start as DBNull.
                this.columnStatus.DefaultValue = ((string)(""));
            }

            /// <summary>
            /// Makes every row this table creates a ThirdPartyFileListRow, so the cast in
            /// AddThirdPartyFileListRow holds.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder)
            {
                return new ThirdPartyFileListRow(builder);
            }

            /// <summary>
            /// Reports the same row class that NewRowFromBuilder returns.
            /// </summary>
            protected override global::System.Type GetRowType()
            {
                return typeof(ThirdPartyFileListRow);
            }
        }

        /// <summary>
        /// Represents the strongly named DataTable class.
        /// </summary>
        [global::System.Serializable()]
        public partial class CustomPatchDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable
        {
            /// <summary>
            /// Six columns, but only PatchId, PatchName and UpdateStatus have Column accessors and
            /// row properties; Selected, Description and Mandatory are read and written through the
            /// DataRow indexer, for example row["Mandatory"].
            /// </summary>
            private global::System.Data.DataColumn columnSelected;

            private global::System.Data.DataColumn columnPatchId;

            private global::System.Data.DataColumn columnPatchName;

            private global::System.Data.DataColumn columnDescription;

            private global::System.Data.DataColumn columnMandatory;

            private global::System.Data.DataColumn columnUpdateStatus;

            public CustomPatchDataTable()
            {
                // Table name is set before InitClass so the table is registered as CustomPatch.
                this.TableName = "CustomPatch";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn PatchIdColumn
            {
                get
                {
                    return this.columnPatchId;
                }
            }

            public global::System.Data.DataColumn PatchNameColumn
            {
                get
                {
                    return this.columnPatchName;
                }
            }

            public global::System.Data.DataColumn UpdateStatusColumn
            {
                get
                {
                    return this.columnUpdateStatus;
                }
            }

            /// <summary>
            /// A foreach over the table yields CustomPatchRow instances typed as object.
            /// </summary>
            public virtual global::System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// Selected, PatchId and Mandatory are int; PatchName, Description and UpdateStatus are
            /// string.
            /// </summary>
            private void InitClass()
            {
                this.columnSelected = new global::System.Data.DataColumn("Selected", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSelected);
                this.columnPatchId = new global::System.Data.DataColumn("PatchId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPatchId);
                this.columnPatchName = new global::System.Data.DataColumn("PatchName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPatchName);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnMandatory = new global::System.Data.DataColumn("Mandatory", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMandatory);
                this.columnUpdateStatus = new global::System.Data.DataColumn("UpdateStatus", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUpdateStatus);
                // Defaults are Selected 0 and UpdateStatus empty; PatchId, PatchName, Description
                // and Mandatory start as DBNull, so the PatchId and PatchName getters throw
                // InvalidCastException on a row where they were never set.
                this.columnSelected.DefaultValue = ((int)(0));
                this.columnUpdateStatus.DefaultValue = ((string)(""));
            }

            /// <summary>
            /// Makes rows created by this table CustomPatchRow instances.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder)
            {
                return new CustomPatchRow(builder);
            }

            /// <summary>
            /// Reports CustomPatchRow as the row class, matching NewRowFromBuilder.
            /// </summary>
            protected override global::System.Type GetRowType()
            {
                return typeof(CustomPatchRow);
            }
        }

        /// <summary>
        /// Represents the strongly named DataTable class.
        /// </summary>
        [global::System.Serializable()]
        public partial class FileListDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable
        {
            /// <summary>
            /// FileName and FolderName are string, CreatedOn and LastModifiedOn are DateTime; there
            /// are no Column accessors, so values are read from the row by name or position.
            /// </summary>
            private global::System.Data.DataColumn columnFileName;

            private global::System.Data.DataColumn columnFolderName;

            private global::System.Data.DataColumn columnCreatedOn;

            private global::System.Data.DataColumn columnLastModifiedOn;

            public FileListDataTable()
            {
                this.TableName = "FileList";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Fills the four columns by position in the order FileName, FolderName, CreatedOn,
            /// LastModifiedOn, then adds the row; for example ("a.txt", "Data", c, m) puts "Data"
            /// in FolderName.
            /// </summary>
            public FileListRow AddFileListRow(string FileName, string FolderName, global::System.DateTime CreatedOn, global::System.DateTime LastModifiedOn)
            {
                FileListRow rowFileListRow = ((FileListRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        FileName, FolderName, CreatedOn, LastModifiedOn};
                rowFileListRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowFileListRow);
                return rowFileListRow;
            }

            public virtual global::System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// Unlike the other tables, no column here gets a default, so every value of a row
            /// comes from AddFileListRow's arguments or from later assignment.
            /// </summary>
            private void InitClass()
            {
                this.columnFileName = new global::System.Data.DataColumn("FileName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFileName);
                this.columnFolderName = new global::System.Data.DataColumn("FolderName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFolderName);
                this.columnCreatedOn = new global::System.Data.DataColumn("CreatedOn", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedOn);
                this.columnLastModifiedOn = new global::System.Data.DataColumn("LastModifiedOn", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastModifiedOn);
            }

            /// <summary>
            /// Makes rows created by this table FileListRow instances.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder)
            {
                return new FileListRow(builder);
            }

            protected override global::System.Type GetRowType()
            {
                return typeof(FileListRow);
            }
        }

        /// <summary>
        /// Represents strongly named DataRow class.
        /// </summary>
        public partial class UpdateListRow : global::System.Data.DataRow
        {
            /// <summary>
            /// Parent table cached in the constructor, so each property reaches its column object
            /// directly instead of looking up a name.
            /// </summary>
            private UpdateListDataTable tableUpdateList;

            /// <summary>
            /// Internal, so rows are created only through the table's NewRow, which supplies the
            /// builder; the cast holds because NewRowFromBuilder is only reached from
            /// UpdateListDataTable.
            /// </summary>
            internal UpdateListRow(global::System.Data.DataRowBuilder rb) :
                    base(rb)
            {
                this.tableUpdateList = ((UpdateListDataTable)(this.Table));
            }

            /// <summary>
            /// Selected defaults to 0, so this getter works on a new row, unlike the getters of
            /// columns without a default.
            /// </summary>
            public int Selected
            {
                get
                {
                    return ((int)(this[this.tableUpdateList.SelectedColumn]));
                }
                set
                {
                    // Setting a value on a row already in Rows moves its RowState from Unchanged
                    // to Modified; a row still in the Added state stays Added.
                    this[this.tableUpdateList.SelectedColumn] = value;
                }
            }

            public string Version
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.VersionColumn]));
                }
                set
                {
                    this[this.tableUpdateList.VersionColumn] = value;
                }
            }

            public string VersionDisplay
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.VersionDisplayColumn]));
                }
                set
                {
                    this[this.tableUpdateList.VersionDisplayColumn] = value;
                }
            }

            public string CP
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.CPColumn]));
                }
                set
                {
                    this[this.tableUpdateList.CPColumn] = value;
                }
            }

            public int DatabasePatchPresent
            {
                get
                {
                    return ((int)(this[this.tableUpdateList.DatabasePatchPresentColumn]));
                }
                set
                {
                    this[this.tableUpdateList.DatabasePatchPresentColumn] = value;
                }
            }

            public string DatabasePatchPresentDisplay
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.DatabasePatchPresentDisplayColumn]));
                }
                set
                {
                    this[this.tableUpdateList.DatabasePatchPresentDisplayColumn] = value;
                }
            }

            public int FilePatchPresent
            {
                get
                {
                    return ((int)(this[this.tableUpdateList.FilePatchPresentColumn]));
                }
                set
                {
                    this[this.tableUpdateList.FilePatchPresentColumn] = value;
                }
            }

            public string FilePatchPresentDisplay
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.FilePatchPresentDisplayColumn]));
                }
                set
                {
                    this[this.tableUpdateList.FilePatchPresentDisplayColumn] = value;
                }
            }

            /// <summary>
            /// The setter stores the DateTime as given; like the other typed getters, reading fails
            /// with InvalidCastException until a value has been set.
            /// </summary>
            public global::System.DateTime ReleaseDate
            {
                get
                {
                    return ((global::System.DateTime)(this[this.tableUpdateList.ReleaseDateColumn]));
                }
                set
                {
                    this[this.tableUpdateList.ReleaseDateColumn] = value;
                }
            }

            public string Description
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.DescriptionColumn]));
                }
                set
                {
                    this[this.tableUpdateList.DescriptionColumn] = value;
                }
            }

            public string AutoUpdateVersion
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.AutoUpdateVersionColumn]));
                }
                set
                {
                    this[this.tableUpdateList.AutoUpdateVersionColumn] = value;
                }
            }

            public string ReleaseNotes
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.ReleaseNotesColumn]));
                }
                set
                {
                    this[this.tableUpdateList.ReleaseNotesColumn] = value;
                }
            }

            public string WebCP
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.WebCPColumn]));
                }
                set
                {
                    this[this.tableUpdateList.WebCPColumn] = value;
                }
            }

            /// <summary>
            /// Status defaults to the empty string, so, like Selected, this getter is readable on a
            /// fresh row.
            /// </summary>
            public string Status
            {
                get
                {
                    return ((string)(this[this.tableUpdateList.StatusColumn]));
                }
                set
                {
                    this[this.tableUpdateList.StatusColumn] = value;
                }
            }
        }

        /// <summary>
        /// Represents strongly named DataRow class.
        /// </summary>
        public partial class ThirdPartyFileListRow : global::System.Data.DataRow
        {
            /// <summary>
            /// Parent table cached the same way as in UpdateListRow.
            /// </summary>
            private ThirdPartyFileListDataTable tableThirdPartyFileList;

            internal ThirdPartyFileListRow(global::System.Data.DataRowBuilder rb) :
                    base(rb)
            {
                this.tableThirdPartyFileList = ((ThirdPartyFileListDataTable)(this.Table));
            }

            /// <summary>
            /// Nothing in the table makes Name unique, so several rows may carry the same name.
            /// </summary>
            public string Name
            {
                get
                {
                    return ((string)(this[this.tableThirdPartyFileList.NameColumn]));
                }
                set
                {
                    this[this.tableThirdPartyFileList.NameColumn] = value;
                }
            }

            public global::System.DateTime CreatedOn
            {
                get
                {
                    return ((global::System.DateTime)(this[this.tableThirdPartyFileList.CreatedOnColumn]));
                }
                set
                {
                    this[this.tableThirdPartyFileList.CreatedOnColumn] = value;
                }
            }

            public global::System.DateTime LastModifiedOn
            {
                get
                {
                    return ((global::System.DateTime)(this[this.tableThirdPartyFileList.LastModifiedOnColumn]));
                }
                set
                {
                    this[this.tableThirdPartyFileList.LastModifiedOnColumn] = value;
                }
            }

            /// <summary>
            /// The getter unboxes to long, which matches the column type set in InitClass.
            /// </summary>
            public long Size
            {
                get
                {
                    return ((long)(this[this.tableThirdPartyFileList.SizeColumn]));
                }
                set
                {
                    this[this.tableThirdPartyFileList.SizeColumn] = value;
                }
            }

            /// <summary>
            /// Readable on a new row because Status has an empty-string default.
            /// </summary>
            public string Status
            {
                get
                {
                    return ((string)(this[this.tableThirdPartyFileList.StatusColumn]));
                }
                set
                {
                    this[this.tableThirdPartyFileList.StatusColumn] = value;
                }
            }
        }

        /// <summary>
        /// Represents strongly named DataRow class.
        /// </summary>
        public partial class CustomPatchRow : global::System.Data.DataRow
        {
            /// <summary>
            /// Parent table cached the same way as in the other row classes.
            /// </summary>
            private CustomPatchDataTable tableCustomPatch;

            internal CustomPatchRow(global::System.Data.DataRowBuilder rb) :
                    base(rb)
            {
                this.tableCustomPatch = ((CustomPatchDataTable)(this.Table));
            }

            /// <summary>
            /// PatchId has no default and no unique constraint, so two rows may share an id, and a
            /// fresh row throws on reading it.
            /// </summary>
            public int PatchId
            {
                get
                {
                    return ((int)(this[this.tableCustomPatch.PatchIdColumn]));
                }
                set
                {
                    this[this.tableCustomPatch.PatchIdColumn] = value;
                }
            }

            public string PatchName
            {
                get
                {
                    return ((string)(this[this.tableCustomPatch.PatchNameColumn]));
                }
                set
                {
                    this[this.tableCustomPatch.PatchNameColumn] = value;
                }
            }

            /// <summary>
            /// UpdateStatus defaults to the empty string, so this getter works before the value is
            /// ever set.
            /// </summary>
            public string UpdateStatus
            {
                get
                {
                    return ((string)(this[this.tableCustomPatch.UpdateStatusColumn]));
                }
                set
                {
                    this[this.tableCustomPatch.UpdateStatusColumn] = value;
                }
            }
        }

        /// <summary>
        /// Represents strongly named DataRow class.
        /// </summary>
        public partial class FileListRow : global::System.Data.DataRow
        {
            /// <summary>
            /// Has no typed properties; callers read values through the DataRow indexer, for
            /// example row["FolderName"], cast them themselves, and must expect DBNull where a
            /// value was never set.
            /// </summary>
            internal FileListRow(global::System.Data.DataRowBuilder rb) :
                    base(rb)
            {
            }
        }
    }
}
