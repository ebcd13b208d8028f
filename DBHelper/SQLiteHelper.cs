/*
 * Reads and writes the add-in's settings in a SQLite file through SQLiteDBHelper, reached through
 * one lazily created instance. CreateAll must run first: it creates both tables and seeds a
 * default advanced settings row. Users are saved with InsertUser or Updata, chosen by IsExistUser,
 * and LastUser reads the newest one; advanced settings work the same way, keyed by ID. Every write
 * sets the row's LastSave to the table's maximum plus one. ReadUser, UserParameters and
 * AdvancedParameters keep the model properties and the SQL parameter names in step.
 */
using System;
using System.Data.SQLite;
using System.IO;
using CommonHelper;
using DBHelper.Model;

namespace DBHelper
{
    /// <summary>
    /// The add-in's settings store: the users' settings and the advanced (proxy and server)
    /// settings, in one database file under the user's application data folder. LastSave counts
    /// up on each save, so the last saved row is the current one.
    /// </summary>
    public class SQLiteHelper
    {
        private const string DBFileName = "OutlookPlugin.db";
        /// <summary>
        /// Columns and parameters are listed in the same order, so each column takes the value of
        /// its same-named parameter. A new column needs its parameter in UserValues, in
        /// UserParameters and in the table definition.
        /// </summary>
        private const string UserColumns = "UserName, PassWord, Timesid, AttachmentType, AutoTransfer, MinAttchmentSize, MaxAttchmentSize, SendMailTip, SendMailType, FileType, FileFilter, ValidTimeInt";
        private const string UserValues = "@UserName, @PassWord, @Timesid, @AttachmentType, @AutoTransfer, @MinAttchmentSize, @MaxAttchmentSize, @SendMailTip, @SendMailType, @FileType, @FileFilter, @ValidTimeInt";
        private const string AdvancedColumns = "ID, ProxyMethod, ProxyInternet, ProxyAddress, ProxyPort, ProxyCheckPassword, ProxyUser, ProxyPassword, ServerAddress, UseCertification, CertificationAddress, UseCompanyUser";
        private const string AdvancedValues = "@ID, @ProxyMethod, @ProxyInternet, @ProxyAddress, @ProxyPort, @ProxyCheckPassword, @ProxyUser, @ProxyPassword, @ServerAddress, @UseCertification, @CertificationAddress, @UseCompanyUser";

        /// <summary>
        /// Created on first use of Instance and then kept for the life of the process.
        /// </summary>
        private static SQLiteHelper instance_ = null;
        private SQLiteDBHelper db_ = null;

        private SQLiteHelper()
        {
            // Backslashes in the relative data path are turned into the platform's separator, so
            // the same path works on systems whose separator is '/'.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Common.LOLocalDataPath.Replace('\\', Path.DirectorySeparatorChar));
            // Does nothing when the folder already exists. Without it, opening the database file
            // would fail on the first run.
            Directory.CreateDirectory(folder);
            db_ = new SQLiteDBHelper(Path.Combine(folder, DBFileName));
        }

        public static SQLiteHelper Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new SQLiteHelper();
                }
                return instance_;
            }
        }

        /// <summary>
        /// Creates the tables, and the default advanced settings row when there is none.
        /// </summary>
        public void CreateAll()
        {
            // Booleans are stored as INTEGER 0 or 1, and LastSave orders the saves. IF NOT EXISTS
            // lets repeated calls leave existing tables and rows as they are.
            db_.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS UserInfo (UserName TEXT PRIMARY KEY, PassWord TEXT, Timesid TEXT, AttachmentType INTEGER, AutoTransfer INTEGER, MinAttchmentSize REAL, MaxAttchmentSize REAL, SendMailTip INTEGER, SendMailType INTEGER, FileType INTEGER, FileFilter TEXT, ValidTimeInt INTEGER, LastSave INTEGER)", null);
            db_.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS AdvancedSetting (ID INTEGER PRIMARY KEY, ProxyMethod INTEGER, ProxyInternet INTEGER, ProxyAddress TEXT, ProxyPort TEXT, ProxyCheckPassword INTEGER, ProxyUser TEXT, ProxyPassword TEXT, ServerAddress TEXT, UseCertification INTEGER, CertificationAddress TEXT, UseCompanyUser INTEGER, LastSave INTEGER)", null);
            // Runs after the tables exist. Only an empty AdvancedSetting table gets the default
            // row, so earlier saves are not overwritten.
            if (LastAdvancedSetting() == null)
            {
                InsertAdvancedSetting(new AdvancedSettingModel());
            }
        }

        /// <summary>
        /// 最后保存(登录)的用户, 没有时为 null
        /// </summary>
        public UserModel LastUser()
        {
            // The highest LastSave wins. With rows saved as 1 and 2, and then row 1 updated to 3,
            // the first user is returned.
            return ReadUser("SELECT * FROM UserInfo ORDER BY LastSave DESC LIMIT 1", null);
        }

        public UserModel IsExistUser(string userName)
        {
            return ReadUser("SELECT * FROM UserInfo WHERE UserName = @UserName", new SQLiteParameter[] { new SQLiteParameter("@UserName", userName) });
        }

        /// <summary>
        /// 用户第一次登录时保存其设置
        /// </summary>
        public bool InsertUser(UserModel um)
        {
            // UserName is the primary key, so a second insert of the same name conflicts;
            // IsExistUser tells whether to insert or to call Updata. The subquery numbers the row
            // after all others: on an empty table IFNULL turns the missing maximum into 0, giving
            // 1.
            return db_.ExecuteNonQuery("INSERT INTO UserInfo (" + UserColumns + ", LastSave) VALUES (" + UserValues + ", (SELECT IFNULL(MAX(LastSave), 0) + 1 FROM UserInfo))", UserParameters(um)) > 0;
        }

        public bool Updata(UserModel um)
        {
            // The row is found by UserName and that column is not set, so a rename cannot go
            // through here. LastSave is computed from the table before the change, so the updated
            // row becomes the newest even when it already was: from 4 it goes to 5. Returns false
            // when no row has that name.
            return db_.ExecuteNonQuery("UPDATE UserInfo SET PassWord = @PassWord, Timesid = @Timesid, AttachmentType = @AttachmentType, AutoTransfer = @AutoTransfer, MinAttchmentSize = @MinAttchmentSize, MaxAttchmentSize = @MaxAttchmentSize, SendMailTip = @SendMailTip, SendMailType = @SendMailType, FileType = @FileType, FileFilter = @FileFilter, ValidTimeInt = @ValidTimeInt, LastSave = (SELECT IFNULL(MAX(LastSave), 0) + 1 FROM UserInfo) WHERE UserName = @UserName", UserParameters(um)) > 0;
        }

        /// <summary>
        /// 最后保存的高级设置, 没有时为 null
        /// </summary>
        public AdvancedSettingModel LastAdvancedSetting()
        {
            // Convert.ToString gives an empty string for NULL text, but the numeric and boolean
            // columns must hold values, because Convert throws on DBNull for them. INTEGER columns
            // come back as Int64, and any nonzero value reads as true.
            using (SQLiteDataReader reader = db_.ExecuteReader("SELECT * FROM AdvancedSetting ORDER BY LastSave DESC LIMIT 1", null))
            {
                if (!reader.Read())
                {
                    return null;
                }
                AdvancedSettingModel asm = new AdvancedSettingModel();
                asm.ID = Convert.ToInt32(reader["ID"]);
                // Enums are stored as their integer values and cast back as they are read.
                asm.ProxyMethod = (AdvancedSettingModel.ProxyMethodType)Convert.ToInt32(reader["ProxyMethod"]);
                asm.ProxyInternet = (AdvancedSettingModel.ProxyInternetType)Convert.ToInt32(reader["ProxyInternet"]);
                asm.ProxyAddress = Convert.ToString(reader["ProxyAddress"]);
                asm.ProxyPort = Convert.ToString(reader["ProxyPort"]);
                asm.ProxyCheckPassword = Convert.ToBoolean(reader["ProxyCheckPassword"]);
                asm.ProxyUser = Convert.ToString(reader["ProxyUser"]);
                asm.ProxyPassword = Convert.ToString(reader["ProxyPassword"]);
                asm.ServerAddress = Convert.ToString(reader["ServerAddress"]);
                asm.UseCertification = Convert.ToBoolean(reader["UseCertification"]);
                asm.CertificationAddress = Convert.ToString(reader["CertificationAddress"]);
                asm.UseCompanyUser = Convert.ToBoolean(reader["UseCompanyUser"]);
                return asm;
            }
        }

        public bool IsExistAdvancedSetting(int id)
        {
            using (SQLiteDataReader reader = db_.ExecuteReader("SELECT ID FROM AdvancedSetting WHERE ID = @ID", new SQLiteParameter[] { new SQLiteParameter("@ID", id) }))
            {
                // Read returns true only when the query found a row with that ID.
                return reader.Read();
            }
        }

        public bool InsertAdvancedSetting(AdvancedSettingModel asm)
        {
            // ID is written from the model, and it is the key that UpdataAdvancedSetting later
            // matches on.
            return db_.ExecuteNonQuery("INSERT INTO AdvancedSetting (" + AdvancedColumns + ", LastSave) VALUES (" + AdvancedValues + ", (SELECT IFNULL(MAX(LastSave), 0) + 1 FROM AdvancedSetting))", AdvancedParameters(asm)) > 0;
        }

        public bool UpdataAdvancedSetting(AdvancedSettingModel asm)
        {
            // Only the row whose ID matches is changed; LastSave is numbered as in Updata.
            return db_.ExecuteNonQuery("UPDATE AdvancedSetting SET ProxyMethod = @ProxyMethod, ProxyInternet = @ProxyInternet, ProxyAddress = @ProxyAddress, ProxyPort = @ProxyPort, ProxyCheckPassword = @ProxyCheckPassword, ProxyUser = @ProxyUser, ProxyPassword = @ProxyPassword, ServerAddress = @ServerAddress, UseCertification = @UseCertification, CertificationAddress = @CertificationAddress, UseCompanyUser = @UseCompanyUser, LastSave = (SELECT IFNULL(MAX(LastSave), 0) + 1 FROM AdvancedSetting) WHERE ID = @ID", AdvancedParameters(asm)) > 0;
        }

        /// <summary>
        /// Shared by LastUser and IsExistUser. Reads columns by name from SELECT *, takes only the
        /// first row, and returns null when there is none.
        /// </summary>
        private UserModel ReadUser(string sql, SQLiteParameter[] parameters)
        {
            using (SQLiteDataReader reader = db_.ExecuteReader(sql, parameters))
            {
                if (!reader.Read())
                {
                    return null;
                }
                UserModel um = new UserModel();
                um.UserName = Convert.ToString(reader["UserName"]);
                um.PassWord = Convert.ToString(reader["PassWord"]);
                um.Timesid = Convert.ToString(reader["Timesid"]);
                um.AttachmentType = Convert.ToBoolean(reader["AttachmentType"]);
                um.AutoTransfer = Convert.ToBoolean(reader["AutoTransfer"]);
                um.MinAttchmentSize = Convert.ToDouble(reader["MinAttchmentSize"]);
                um.MaxAttchmentSize = Convert.ToDouble(reader["MaxAttchmentSize"]);
                um.SendMailTip = Convert.ToBoolean(reader["SendMailTip"]);
                um.SendMailType = Convert.ToBoolean(reader["SendMailType"]);
                um.FileType = Convert.ToBoolean(reader["FileType"]);
                um.FileFilter = Convert.ToString(reader["FileFilter"]);
                um.ValidTimeInt = Convert.ToInt32(reader["ValidTimeInt"]);
                return um;
            }
        }

        private SQLiteParameter[] UserParameters(UserModel um)
        {
            // Covers every UserInfo column except LastSave. InsertUser and Updata both use this
            // set, and Updata uses @UserName only in its WHERE clause.
            return new SQLiteParameter[]
            {
                new SQLiteParameter("@UserName", um.UserName),
                new SQLiteParameter("@PassWord", um.PassWord),
                new SQLiteParameter("@Timesid", um.Timesid),
                new SQLiteParameter("@AttachmentType", um.AttachmentType),
                new SQLiteParameter("@AutoTransfer", um.AutoTransfer),
                new SQLiteParameter("@MinAttchmentSize", um.MinAttchmentSize),
                new SQLiteParameter("@MaxAttchmentSize", um.MaxAttchmentSize),
                new SQLiteParameter("@SendMailTip", um.SendMailTip),
                new SQLiteParameter("@SendMailType", um.SendMailType),
                new SQLiteParameter("@FileType", um.FileType),
                new SQLiteParameter("@FileFilter", um.FileFilter),
                new SQLiteParameter("@ValidTimeInt", um.ValidTimeInt)
            };
        }

        private SQLiteParameter[] AdvancedParameters(AdvancedSettingModel asm)
        {
            // Enums are sent as int to match the INTEGER columns and the casts in
            // LastAdvancedSetting.
            return new SQLiteParameter[]
            {
                new SQLiteParameter("@ID", asm.ID),
                new SQLiteParameter("@ProxyMethod", (int)asm.ProxyMethod),
                new SQLiteParameter("@ProxyInternet", (int)asm.ProxyInternet),
                new SQLiteParameter("@ProxyAddress", asm.ProxyAddress),
                new SQLiteParameter("@ProxyPort", asm.ProxyPort),
                new SQLiteParameter("@ProxyCheckPassword", asm.ProxyCheckPassword),
                new SQLiteParameter("@ProxyUser", asm.ProxyUser),
                new SQLiteParameter("@ProxyPassword", asm.ProxyPassword),
                new SQLiteParameter("@ServerAddress", asm.ServerAddress),
                new SQLiteParameter("@UseCertification", asm.UseCertification),
                new SQLiteParameter("@CertificationAddress", asm.CertificationAddress),
                new SQLiteParameter("@UseCompanyUser", asm.UseCompanyUser)
            };
        }
    }
}
