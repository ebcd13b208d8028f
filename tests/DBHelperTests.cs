/*
 * These tests run against the SQLiteHelper singleton, whose database outlives each test, and
 * against a throwaway SQLiteDBHelper file. Each test calls CreateAll first so the tables exist.
 * User names get a Guid suffix so reruns never collide with rows from earlier runs. The
 * advanced-setting row is reset in a finally block so the next run again sees AutoProxy.
 */
using System;
using System.Data.SQLite;
using System.IO;
using DBHelper;
using DBHelper.Model;
using Xunit;

namespace Tests
{
    public class DBHelperTests
    {
        [Fact]
        public void UsersAreSavedAndTheLastSavedIsTheCurrentOne()
        {
            SQLiteHelper db = SQLiteHelper.Instance;
            db.CreateAll();
            string first = "first" + Guid.NewGuid().ToString("N"), second = "second" + Guid.NewGuid().ToString("N");
            Assert.True(db.InsertUser(new UserModel { UserName = first, PassWord = "p1" }));
            Assert.True(db.InsertUser(new UserModel { UserName = second }));
            // A name that is already stored is refused, and the call returns false.
            Assert.False(db.InsertUser(new UserModel { UserName = first }));
            // LastUser returns the most recently saved user, which here is second.
            Assert.Equal(second, db.LastUser().UserName);
            Assert.Null(db.IsExistUser("nobody" + Guid.NewGuid().ToString("N")));

            // as the settings form applies: the stored user is changed and written back
            UserModel um = db.IsExistUser(first);
            // A freshly inserted user starts with these defaults: -1 for the maximum attachment
            // size and the mail tip switched on.
            Assert.Equal(-1, um.MaxAttchmentSize);
            Assert.True(um.SendMailTip);
            um.Timesid = "t1";
            um.MinAttchmentSize = 0.5;
            um.FileType = true;
            um.FileFilter = ".doc,.xls";
            um.SendMailTip = false;
            um.SendMailType = false;
            um.ValidTimeInt = 3;
            Assert.True(db.Updata(um));

            // After the update, LastUser returns first rather than second, so writing a user back
            // makes it the last saved one.
            UserModel last = db.LastUser();
            Assert.Equal(first, last.UserName);
            Assert.Equal("p1", last.PassWord);
            Assert.Equal("t1", last.Timesid);
            Assert.Equal(0.5, last.MinAttchmentSize);
            Assert.True(last.FileType);
            Assert.Equal(".doc,.xls", last.FileFilter);
            Assert.False(last.SendMailTip);
            Assert.False(last.SendMailType);
            Assert.Equal(3, last.ValidTimeInt);

            // a failed statement is told apart from one that changes no row
            SQLiteDBHelper helper = new SQLiteDBHelper(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db"));
            helper.ExecuteNonQuery("CREATE TABLE T (K TEXT PRIMARY KEY)", null);
            Assert.Equal(1, helper.ExecuteNonQuery("INSERT INTO T VALUES (@K)", new SQLiteParameter[] { new SQLiteParameter("@K", "a") }));
            Assert.Equal(0, helper.ExecuteNonQuery("DELETE FROM T WHERE K = @K", new SQLiteParameter[] { new SQLiteParameter("@K", "b") }));
            // A duplicate primary key returns -1, which tells a failed statement apart from the 0
            // returned when no row matches.
            Assert.Equal(-1, helper.ExecuteNonQuery("INSERT INTO T VALUES (@K)", new SQLiteParameter[] { new SQLiteParameter("@K", "a") }));
        }

        [Fact]
        public void AdvancedSettingsKeepOneRowPerID()
        {
            SQLiteHelper db = SQLiteHelper.Instance;
            db.CreateAll();
            // After CreateAll, row 1 exists and row 2 does not.
            Assert.True(db.IsExistAdvancedSetting(1));
            Assert.False(db.IsExistAdvancedSetting(2));
            AdvancedSettingModel asm = db.LastAdvancedSetting();
            Assert.Equal(AdvancedSettingModel.ProxyMethodType.AutoProxy, asm.ProxyMethod);
            try
            {
                // as SettingWorker.ApplyServerSetting saves them
                asm.ProxyMethod = AdvancedSettingModel.ProxyMethodType.ManualProxy;
                asm.ProxyPort = "8080";
                asm.ServerAddress = "http://127.0.0.1:8093/";
                asm.UseCertification = true;
                // This is the update-or-insert pattern the comment above refers to.
                if (db.IsExistAdvancedSetting(asm.ID))
                    db.UpdataAdvancedSetting(asm);
                else
                    db.InsertAdvancedSetting(asm);
                // Inserting another default model returns false, so the table keeps a single row.
                Assert.False(db.InsertAdvancedSetting(new AdvancedSettingModel()));
                // Calling CreateAll again must leave the saved values untouched, and the reads
                // below check that.
                db.CreateAll();

                AdvancedSettingModel saved = db.LastAdvancedSetting();
                Assert.Equal(1, saved.ID);
                Assert.Equal(AdvancedSettingModel.ProxyMethodType.ManualProxy, saved.ProxyMethod);
                Assert.Equal("8080", saved.ProxyPort);
                Assert.Equal("http://127.0.0.1:8093/", saved.ServerAddress);
                Assert.True(saved.UseCertification);
            }
            finally
            {
                // A default model is written back so later runs again see the AutoProxy value
                // asserted above.
                db.UpdataAdvancedSetting(new AdvancedSettingModel());
            }
        }
    }
}
