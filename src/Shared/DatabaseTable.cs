/*
 * Wraps one OleDbConnection that can target six kinds of database, chosen by a type string, and
 * builds table definitions, runs commands and creates MyQuery objects on it. Login, either called
 * directly or through Connect, must run first. It sets the DATABASE index, which picks both the
 * connection-string template and the quote character that replaces backticks in every SQL text. It
 * also fills the Tables cache that TableExist, Empty and GetDatabaseTables read. Many methods
 * catch exceptions and report through Status, LastError and the log instead of throwing.
 * Transactions are DbTransactionHandle objects that callers pass to Commit, Rollback, CreateTable,
 * Execute and AddQuery.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace Shared
{ 
    /// <summary>
    /// Holds one table name; GetTables creates one instance for each table the schema query
    /// returns.
    /// </summary>
    public class DatabaseTable
    {
        private string _name;
        public DatabaseTable() { }
        public string Table { get { return _name; } set { _name = value; } }
    }
    public class MyConnect
    {
        /// <summary>
        /// The single connection used by every command in this class; it is created in the
        /// constructor and only receives a connection string in Login.
        /// </summary>
        public OleDbConnection db;
        /// <summary>
        /// Outcome of the last operation that set it (login, transaction calls, Execute, Empty,
        /// AddQuery); callers read it after a call instead of catching exceptions.
        /// </summary>
        public bool Status;
        /// <summary>
        /// Table names cached by Login; the field stays null until a Login whose Open succeeds.
        /// </summary>
        public List<DatabaseTable> Tables;
        private readonly string ServerAddress;
        private readonly string DatabaseName;
        public List<MyQuery> OpenedQuery = new List<MyQuery>();
        public string LastError = string.Empty;
        private readonly string DatabaseType = string.Empty;
        private string loginName = string.Empty;
        private string password = string.Empty;
        private string publicLoginName = string.Empty;
        private string publicPassword = string.Empty;
        private readonly string LocalOlesettings = string.Empty;
        /// <summary>
        /// Quote character for identifiers, indexed by DATABASE: index 0 (sqldb) gives a double
        /// quote and every other index gives a backtick, so SQL written with backticks works for
        /// each provider.
        /// </summary>
        public char[] Separator = new char[] { '"', '`', '`', '`', '`', '`' };
        /// <summary>
        /// Connection-string templates in the same order as the DATABASE values set in Login. The
        /// doubled braces are escapes that string.Format turns into the single braces the ODBC
        /// Driver keyword needs.
        /// </summary>
        private readonly string[] databaseConnectionString = new string[] { "Provider=SQLOLEDB;Data Source={0};Initial Catalog={1};User ID={2};Password={3};", "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};", "Provider=MSDASQL;Driver={{MySQL ODBC 8.0 Unicode Driver}};Server={0};Database={1};User={2};Password={3};Option=3;", "Provider=MSDASQL;Driver={{Firebird/InterBase(r) driver}};Dbname={0};DIALECT=3;CHARSET=UTF8;", "Provider=MSDASQL;Driver={{IBM DB2 ODBC DRIVER}};Database={0};", "Provider=PBIXLP.4.0;Data Source={0};" };
        /// <summary>
        /// Index into both databaseConnectionString and Separator; it starts at 1 and only Login
        /// changes it.
        /// </summary>
        public int DATABASE = 1;
        /// <summary>
        /// Lower-cased DatabaseType, filled in by Login; CreateTable branches on it, so column
        /// types are chosen only correctly after Login.
        /// </summary>
        private string databaseTypeLower = string.Empty;

        /// <summary>
        /// Utólagos hozzáadás az adatforráshoz.
        /// </summary>
        /// <param name="DatabaseType">Microsoft.Jet.OLEDB.4.0 – Access</param>
        /// <param name="ServerAddress">127.0.0.1,1234  127.0.0.1\sqlserver</param>
        /// <param name="DatabaseName">.\example.mdb vagy a szerveren definiált adatbázis neve</param>
        /// <param name="LoginName">Felhasználói név</param>
        /// <param name="Password">Jelszó</param>
        /// <param name="LocalOleSettings">Saját Jet beállítások: Jet OLEDB:Engine Type=5;Jet OLEDB:SFP=False</param>
        public MyConnect(string DatabaseType, string ServerAddress, string DatabaseName, string LoginName, string Password, string LocalOleSettings = "")
        {
            this.DatabaseType = DatabaseType;
            this.ServerAddress = ServerAddress;
            this.DatabaseName = DatabaseName;
            this.loginName = LoginName;
            this.password = Password;
            this.LocalOlesettings = LocalOleSettings;
            // The connection is created without a connection string; opening it is deferred to
            // Login.
            this.db = new OleDbConnection();
            db.InfoMessage+=Db_InfoMessage;
            db.StateChange+=Db_StateChange;
        }
        private void Db_StateChange(object o, System.Data.StateChangeEventArgs e)
        {

        }

        private void Db_InfoMessage(object o,OleDbInfoMessageEventArgs e)
        {

        }
        public void Log(string msg)
        {
            try
            {
                // Opens or creates the log file in the working directory and appends one line to
                // its end.
                LogFile fl = new LogFile("SIN_MyConnect.log", 512);
                if (fl.Open(FileMode.OpenOrCreate))
                {
                    LogFormatter dt = new LogFormatter();
                    // Builds a semicolon-separated line: full timestamp, machine name, the shared
                    // "DataName" value, the message and the literal "Algus".
                    string ls = dt.FormatDateTimeFull(System.DateTime.Now) + ";" + System.Environment.MachineName + ";" + (string)LogFormatter.GetSharedValue("DataName") + ";" + msg + ";Algus"+System.Environment.NewLine;
                    byte[] test = System.Text.Encoding.Default.GetBytes(ls);
                    fl.Seek(0, SeekOrigin.End);
                    fl.Write(test, 0, test.Length);
                    fl.Close();
                }
            }
            catch { }
        }

        
        public void Log(string msg,DbTransactionHandle transaction)
        {
            try
            {
                LogFormatter dt = new LogFormatter();
                // Passing the transaction as the fourth argument selects the AddQuery overload
                // whose transaction parameter is optional, which builds the query on that
                // transaction when it is not null.
                MyQuery my = this.AddQuery("INSERT INTO `LOGTABLE` (`CreatedAt`,`CreatedDate`,`MachineName`,`UserName`,`Description`,`SyncID`) VALUES (@CreatedAt,@CreatedDate,@MachineName,@UserName,@Description,@SyncID)", new System.Collections.Generic.List<QueryParameter>(), true,transaction);
                // Each FieldPut fills the parameter of the same name, and Insert then writes the
                // row into LOGTABLE within the same transaction.
                my.FieldPut("CreatedAt", System.DateTime.Now);
                my.FieldPut("CreatedDate", dt.FormatTime(System.DateTime.Now));
                my.FieldPut("MachineName", System.Environment.MachineName);
                my.FieldPut("UserName",(string)LogFormatter.GetSharedValue("DataName"));
                my.FieldPut("Description",msg);
                my.FieldPut("SyncID",GeneralFunction.FN_SYNCID);
                my.Insert("LOGTABLE",transaction);
            }
            catch { }
        }
        /// <summary>
        /// Új MS ACCESS 2007 adatbázis készítése.
        /// </summary>
        /// <param name="FileName">teszt.mdb lehetséges filenév megadása</param>
        public bool CreateDatabase(string FileName)
        {
            try
            {
                CatalogClass catalog = new CatalogClass();
                // The file is placed in the application base directory, so FileName should be a
                // bare file name; Engine Type=5 is passed to the ACE provider in the creation
                // string.
                string path =  "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + System.AppDomain.CurrentDomain.BaseDirectory + FileName + ";Jet OLEDB:Engine Type=5";
                ((ICatalog)catalog).Create(path);
                return true;
            }
            catch (Exception e)
            {
                // On failure the message goes to LastError and the log, and the method returns
                // false.
                LastError = e.Message;
                LogFile.Log(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Fejlett kapcsolódás, ha más felhasználó nevével szeretnénk csatlakozni.
        /// </summary>
        /// <param name="LoginName">Saját felhasználónév</param>
        /// <param name="Password">Saját felhasználói jelszó</param>
        /// <param name="PublicLoginName">Public felhasználó név</param>
        /// <param name="PublicPassword">Public felhasználó név jelszava</param>
        public bool Connect(string LoginName, string Password, string PublicLoginName = "", string PublicPassword = "")
        {
            // Empty arguments keep the credentials given to the constructor, so Connect("", "")
            // reconnects with the stored login.
            if (LoginName != string.Empty)
            {
                this.loginName = LoginName;
            }
            if (Password != string.Empty)
            {
                this.password = Password;
            }
            // The public credentials are always overwritten, even with empty strings; Login uses
            // them only when PublicLoginName is non-empty.
            this.publicLoginName = PublicLoginName;
            this.publicPassword = PublicPassword;
            return this.Login();
        }
        /// <summary>
        /// Az SQL szerverhez kapcsolódás zárása.
        /// </summary>
        public void Disconnect()
        {
            this.db.Close();
        }
        /// <summary>
        /// Provider lista
        /// </summary>
        public System.Collections.Generic.List<ProviderInfo> Provider()
        {
            // Enumerates the OLE DB providers registered on the machine and keeps only the first
            // column of each row as the name.
            OleDbEnumerator oleDbEnumerator = new OleDbEnumerator();
            System.Data.DataTable dt = oleDbEnumerator.GetElements();
            System.Collections.Generic.List<ProviderInfo> items = new System.Collections.Generic.List<ProviderInfo>();
            object val;
            foreach (var item in dt.Rows)
            {
                val = ((System.Data.DataRow)item)[0];
                items.Add(new ProviderInfo { Name= val.ToString() });
            }
            return items;
        }

        /// <summary>
        /// Művelet után a menetközben felszabadult erőforrások felszabadítása
        /// </summary>
        public void FreeResource()
        {
            // Forces a full collection and waits for finalizers, so any pending finalizers run
            // before this returns.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
        /// <returns>Bejelentkezési név</returns>
        public string GetLoginName()
        {
            return loginName;
        }
        /// <returns>Jelszó</returns>
        public string GetPassword()
        {
            return password;
        }
        /// <returns>Adatbázis típusa</returns>
        public string GetDatabaseType()
        {
            return DatabaseType;
        }
        /// <returns>Adatbázis neve</returns>
        public string GetDatabaseName()
        {
            return DatabaseName;
        }
        /// <returns>Adatbázis címe</returns>
        public string GetServerAddress()
        {
            return ServerAddress;
        }
        /// <summary>
        /// Tranzakció indítása
        /// </summary>
        /// <returns>Tranzakció</returns>
        public DbTransactionHandle BeginTransaction()
        {
            // A handle is returned even on failure; in that case its Transaction is not assigned
            // here and Status is false.
            DbTransactionHandle trx = new DbTransactionHandle();
            try
            {
                // BeginTransaction needs an open connection, so Login must have succeeded first.
                trx.Transaction =this.db.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                this.Status = true;
            }
            catch (Exception e)
            {
                this.LastError = e.Message;
                LogFile.Log(e.Message);
                this.Status = false;
            }
            return trx;
        }
        /// <summary>
        /// Tranzakció elfogadása / mentése
        /// </summary>
        public bool Commit(DbTransactionHandle transaction)
        {

            try
            {
                // A null handle or a handle without a transaction is reported as failure (Status
                // false) instead of throwing.
                if(transaction != null && transaction.Transaction != null)
                {
                    transaction.Transaction.Commit();
                    this.Status = true;
                }
                else
                {
                    this.Status = false;
                }
            }
            catch (Exception e)
            {
                this.LastError = e.Message;
                LogFile.Log(e.Message);
                this.Status = false;
            }
            return this.Status;
        }
        /// <summary>
        /// Módosítások visszavonása
        /// </summary>
        public bool Rollback(DbTransactionHandle transaction)
        {
            try
            {
                // Same guard as Commit: a null handle or null Transaction gives false without
                // touching the connection.
                if(transaction != null && transaction.Transaction != null)
                {
                    transaction.Transaction.Rollback();
                    this.Status = true;
                }
                else
                {
                    this.Status = false;
                }
            }
            catch (Exception e)
            {
                this.LastError = e.Message;
                LogFile.Log(e.Message);
                this.Status = false;
            }
            return this.Status;
        }

        /// <summary>
        /// Adatbázishoz kapcsolódás.
        /// </summary>
        /// <returns>Sikeresség</returns>
        public bool Login()
        {
            bool b;
            string lname, pass;
            // A non-empty public login name takes priority, and then both public name and public
            // password are used together.
            if(this.publicLoginName.Length>0)
            {
                lname = this.publicLoginName;
                pass = this.publicPassword;
            }
            else
            {
                lname = this.loginName;
                pass = this.password;
            }
            // Stored for CreateTable, which branches on this lower-cased value.
            this.databaseTypeLower = this.DatabaseType.ToLower();
            try
            {
                // Each recognised type sets DATABASE and formats the matching template. For
                // example, "SqlDb" with server "srv" and database "Shop" becomes index 0 and
                // Provider=SQLOLEDB;Data Source=srv;Initial Catalog=Shop;... with the chosen user
                // and password. If no branch matches, this call sets no connection string and
                // DATABASE keeps its previous value.
                if (this.databaseTypeLower == "microsoft.jet.oledb.4.0")
                {
                    this.DATABASE = 1;
                    // For the file-based and single-argument templates only DatabaseName is used,
                    // as the file path or database name.
                    this.db.ConnectionString = string.Format(this.databaseConnectionString[this.DATABASE], this.DatabaseName);
                }
                else if (this.databaseTypeLower == "sqldb")
                {
                    this.DATABASE = 0;
                    this.db.ConnectionString = string.Format(this.databaseConnectionString[this.DATABASE], this.ServerAddress, this.DatabaseName, lname, pass);
                }
                else if (this.databaseTypeLower == "mysql")
                {
                    this.DATABASE = 2;
                    this.db.ConnectionString = string.Format(this.databaseConnectionString[this.DATABASE], this.ServerAddress, this.DatabaseName, lname, pass);
                }
                else if (this.databaseTypeLower == "firebirdsql.ado.net.firebirdclient.fbprovider")
                {
                    this.DATABASE = 3;
                    if (this.LocalOlesettings != string.Empty)
                    {
                        // When LocalOleSettings is given, it replaces the dialect and charset part
                        // of the Firebird template, and the rest of the string is kept.
                        this.db.ConnectionString = string.Format(this.databaseConnectionString[this.DATABASE], this.DatabaseName).Replace("DIALECT=3;CHARSET=UTF8;", this.LocalOlesettings);
                    }
                    else
                    {
                        this.db.ConnectionString = string.Format(this.databaseConnectionString[this.DATABASE], this.DatabaseName);
                    }
                }
                else if (this.databaseTypeLower == "db2odbc.driver")
                {
                    this.DATABASE = 4;
                    this.db.ConnectionString = string.Format(this.databaseConnectionString[this.DATABASE], this.DatabaseName);
                }
                else if (this.databaseTypeLower == "pbixlp.4.0")
                {
                    this.DATABASE = 5;
                    this.db.ConnectionString = string.Format(this.databaseConnectionString[this.DATABASE], this.DatabaseName);
                }
                // The table cache is refreshed only after Open succeeds, so Tables reflects the
                // database just connected.
                this.db.Open();
                this.Tables = this.GetTables();
                Status = b = true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                LogFile.Log(e.Message);
                // Besides logging, a failed login shows an error box owned by the WPF
                // application's main window, so this path expects a running WPF application.
                MessageHelper.ShowMessage(System.Windows.Application.Current.MainWindow, "Hiba",
                  e.Message, MessageIcon.Error);
                Status = b = false;
            }
            return b;
        }
        /// <summary>
        /// Táblalista, amit létrehoztak szerver oldalon és elérhető a számunkra is, az adatbázisban
        /// </summary>
        public List<DatabaseTable> GetDatabaseTables()
        {
            return this.Tables;
        }

        /// <summary>
        /// Reads the "Tables" schema of the open connection. The fourth restriction filters
        /// TABLE_TYPE to "TABLE", which leaves out views and system tables as the provider reports
        /// them.
        /// </summary>
        private List<DatabaseTable> GetTables()
        {
            List<DatabaseTable> databaseTables = new List<DatabaseTable>();
            try
            {
                string[] RestrictionValues = new string[] {null, null, null, "TABLE"};
                System.Data.DataTable dt = this.db.GetSchema("Tables", RestrictionValues);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    databaseTables.Add(new DatabaseTable(){Table = dr.Field<string>("TABLE_NAME")});
                }
            }
            catch (Exception e)
            {
                // On error the names collected so far are returned, which may be an empty list,
                // and the error is kept in LastError.
                this.LastError = e.Message;
                LogFile.Log(e.Message);
            }
            return databaseTables;
        }

        /// <summary>
        /// Tábla létrehozása
        /// </summary>
        /// <param name="data">Tábla definíció</param>
        /// <returns>Sikeresség</returns>
        public bool CreateTable(ReportSection data,DbTransactionHandle transaction)
        {
            // Each column fragment is built with backtick quoting and ends with a comma; the
            // quotes are swapped for the provider's character afterwards.
            string sql="";
            string CreateSql = string.Empty;
            try
            {
                CreateSql = "CREATE TABLE `" + data.Table + "` (";
                foreach (InputField item in data.GetSectionItems())
                {
                    // Column text depends on the field's caption; captions that match no branch
                    // contribute nothing, so that field is left out of the table.
                    if(item.GetCaption() == GeneralFunction.FN_AUTOINCREMENT)
                    {
                            // Emits the name, then the value GetMinLength returns, then NOT NULL
                            // for required fields.
                            sql = string.Format("`{0}` {1} {2},", item.Name, item.GetMinLength(),item.IsRequired() ? "NOT NULL" : string.Empty);
                    }
                    else if (item.GetCaption() == GeneralFunction.FN_SYNCID)
                    {
                        // On SQL Server the column gets a type with a length taken from
                        // GetMinLength and GetMaxLength; on other databases only the column name
                        // is written.
                        if(this.databaseTypeLower == "sqldb")
                        {
                            sql = string.Format("`{0}` {1}({2}),", item.Name, item.GetMinLength(), item.GetMaxLength());
                        }
                        else
                        {
                            sql = string.Format("`{0}`,", item.Name);
                        }
                    }
                    else if (item.GetCaption() == GeneralFunction.FN_DECIMAL || item.GetCaption() == GeneralFunction.FN_MONEY)
                    {
                        if (this.databaseTypeLower == "sqldb" || this.databaseTypeLower == "mysql")
                        {
                            sql = string.Format("`{0}` {1},", item.Name, item.IsRequired() ? "NOT NULL" : string.Empty);
                        }
                        else
                        {
                            sql = string.Format("`{0}` {1},", item.Name, item.IsRequired() ? "NOT NULL" : string.Empty);
                        }
                    }
                    else if (item.GetCaption() == GeneralFunction.FN_DATE)
                    {
                        // SQL Server gets DATETIME and every other type gets DATE.
                        if (this.databaseTypeLower == "sqldb")
                        {
                            sql = string.Format("`{0}` DATETIME,", item.Name);
                        }
                        else
                        {
                            sql = string.Format("`{0}` DATE,", item.Name);
                        }
                    }
                    else if (item.GetCaption() == "logical")
                    {
                        // Access gets YESNO and SQL Server gets BIT; on other databases a logical
                        // field emits no column.
                        if (this.databaseTypeLower == "microsoft.jet.oledb.4.0")
                        {
                            sql = string.Format("`{0}` YESNO,", item.Name);
                        }
                        else if (this.databaseTypeLower == "sqldb")
                        {
                            sql = string.Format("`{0}` BIT,", item.Name);
                        }
                        else
                        {
                            sql = string.Empty;
                        }
                    }
                    else if (item.GetCaption() == "text")
                    {
                        if (this.databaseTypeLower == "mysql")
                        {
                            sql = string.Format("`{0}` {1},", item.Name, item.IsRequired() ? "NOT NULL" : string.Empty);
                        }
                        else if (this.databaseTypeLower == "sqldb")
                        {
                            sql = string.Format("`{0}` {1},", item.Name, item.IsRequired() ? "NOT NULL" : string.Empty);
                        }
                        else
                        {
                            sql = string.Format("`{0}` {1},", item.Name, item.IsRequired() ? "NOT NULL" : string.Empty);
                        }
                    }
                    else
                    {
                        sql = string.Empty;
                    }
                    CreateSql += sql;
                }
                // Drops the last character, which is the trailing comma when at least one column
                // was emitted.
                CreateSql = CreateSql.Substring(0, CreateSql.Length - 1);
                CreateSql += "); ";

                // Example: on SQL Server (index 0) CREATE TABLE `Orders` (`Id` ...) becomes CREATE
                // TABLE "Orders" ("Id" ...); on other providers the backticks stay.
                CreateSql = CreateSql.Replace('`',this.Separator[this.DATABASE]);
                if (this.databaseTypeLower == "mysql")
                {
                    // For MySQL a COMMIT statement is appended to the same command text.
                    CreateSql += " COMMIT;";
                }

                // The handle is dereferenced here, so a non-null transaction is required; the
                // table and all its indexes run inside it and the caller decides whether to commit
                // or roll back.
                OleDbCommand command = new OleDbCommand(CreateSql, db){Transaction=transaction.Transaction};
                command.ExecuteNonQuery();
                foreach (var item in data.GetNotes())
                {
                    // Each note describes one index: IsEnabled adds UNIQUE, Title is the index
                    // name and Subtitle the column list. For example, true, "IX_Code", table
                    // "Items", "Code" gives CREATE UNIQUE INDEX IX_Code ON `Items` (Code); before
                    // the quotes are replaced.
                    sql = string.Format("CREATE {0}INDEX {1} ON `{2}` ({3});",item.IsEnabled?"UNIQUE ":string.Empty,item.Title,data.Table,item.Subtitle);
                    sql = sql.Replace('`', this.Separator[this.DATABASE]);
                        command = new OleDbCommand(sql, db){Transaction=transaction.Transaction};
                        command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                // Any failure returns false and logs the message together with the CREATE TABLE
                // text, even when an index statement was the one that failed.
                this.LastError = e.Message;
                LogFile.Log(e.Message + ";" + CreateSql);
                return false;
            }
        }
        /// <summary>
        /// A tábla üres-e
        /// </summary>
        /// <param name="table">Táblanév</param>
        /// <returns>Sikeresség</returns>
        public bool Empty(string table)
        {
            // Only tables in the cache built at Login are queried, so a table created afterwards
            // reports false until the cache is refreshed.
            if (this.TableExist(table))
            {
                // The table name is added to the SQL without quoting, and the command runs outside
                // any transaction.
                OleDbCommand c = new OleDbCommand("SELECT COUNT(*) FROM "+table,this.db);
                OleDbDataReader d = c.ExecuteReader();
                // True only when a row is read and the count, converted to double, equals zero; a
                // missing table also yields false, so false does not mean the table has rows.
                this.Status = d.Read() && System.Convert.ToDouble(d.GetValue(0))==0;
                d.Close();
                
            }
            else
            {
                this.Status = false;
            }
            return this.Status;
        }
        /// <summary>
        /// A szerveren létezik-e az adott tábla
        /// </summary>
        public bool TableExist(string table)
        {
            // Exact, case-sensitive comparison against the cached names; Tables must already be
            // filled by Login, otherwise Count is read from a null list.
            for (int i = 0; i < this.Tables.Count; i++)
            {
                if (this.Tables[i].Table.ToString() == table)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Új Adatbázis Query adása. 
        /// </summary>
        public MyQuery AddQuery(string SqlCommand,System.Collections.Generic.List<QueryParameter> Parameter,bool Step)
        {
            // The connection's Status mirrors the new query's Status, so callers can check either
            // one after creating a query.
            MyQuery myq = new MyQuery(this, SqlCommand, Parameter, Step);
            this.Status = myq.Status;
            return myq;
        }
        /// <summary>
        /// Új Adatbázis Query adása.
        /// </summary>
        /// <param name="transaction">Tranzakció</param>
        public MyQuery AddQuery(DbTransactionHandle transaction,string SqlCommand,System.Collections.Generic.List<QueryParameter> Parameter,bool Step)
        {
            MyQuery qq=new MyQuery(this,transaction,SqlCommand,Parameter,Step);
            this.Status = qq.Status;
            return qq;
        }
        /// <summary>
        /// Új Adatbázis Query adása.
        /// </summary>
        public MyQuery AddQuery(string SqlCommand,System.Collections.Generic.List<QueryParameter> Parameter,bool Step,DbTransactionHandle transaction=null)
        {
            // A null transaction builds the query without a transaction, and any other value uses
            // the transaction constructor.
            MyQuery qq;
            if (transaction == null)
            {
                qq = new MyQuery(this,SqlCommand,Parameter,Step);
            }
            else
            {
                qq = new MyQuery(this,transaction,SqlCommand,Parameter,Step);
            }
            this.Status = qq.Status;
            return qq;
        }
        
        /// <summary>
        /// Query felszabadítás
        /// </summary>
        public void FreeQuery(MyQuery Query)
        {
            // Delegates to the query itself; the query is not removed from any list here.
            Query.FreeQuery();
        }
        /// <summary>
        /// Parancsok végrehajtása
        /// </summary>
        /// <param name="SqlCommand">Sql parancs</param>
        /// <param name="par">Paraméter lista, összetett query esetén</param>
        /// <param name="transaction">Tranzakció zárolt mód</param>
        /// <returns>int</returns>
        public int Execute(string SqlCommand, System.Collections.Generic.List<QueryParameter> par, DbTransactionHandle transaction)
        {
            // -1 is returned when the command fails; otherwise the result is the affected-row
            // count ExecuteNonQuery reports.
            int res = -1;
            try
            {
                // Backticks are replaced with the provider's quote character before execution, and
                // transaction must not be null because its Transaction is read here.
                OleDbCommand o = new OleDbCommand(SqlCommand.Replace('`', this.Separator[this.DATABASE]), db){Transaction=transaction.Transaction};
                // Parameters are added in list order; OLE DB binds them by position, so the order
                // must match the placeholders in the SQL.
                foreach(QueryParameter par0 in par)
                {
                    o.Parameters.Add(new OleDbParameter(par0.Name,par0.Value));
                }
                res = o.ExecuteNonQuery();
                Status = true;
            }
            catch(Exception e)
            {
                this.LastError = e.Message;
                LogFile.Log(e.Message + ";" + SqlCommand);
                Status = false;
            }
            return res;
        }

        /// <summary>
        /// Adatbázisból rekord alapján érték lekérdezése.
        /// </summary>
        /// <param name="record">Paraméterezett record</param>
        /// <param name="FieldName">Lekérdezni kívánt oszlop neve</param>
        public string GetStringValue(System.Data.Common.DbDataRecord record,string FieldName)
        {
            // Returned when no column has the given name, or when reading the value fails.
            string b = string.Empty;
            try
            {
                // Linear scan using exact name matching; the first column whose name matches is
                // returned.
                for(int i=0; i<record.FieldCount; i++)
                {
                    if (record.GetName(i) == FieldName)
                    {
                        // GetString throws for non-string or DBNull values; the catch then sets
                        // Status false and an empty string is returned.
                        return record.GetString(i);
                    }
                }
            }
            catch (Exception e)
            {
                this.LastError = e.Message;
                LogFile.Log(e.Message + ";" + FieldName);
                Status = false;
            }
            return b;
        }
    }
}
