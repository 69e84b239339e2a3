using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using Microsoft.Phone.Data.Linq;
using Xunit;

namespace Tests.DataLinq
{
    [Table]
    public class NoteRow
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity")]
        public int Id { get; set; }

        [Column]
        public string Text { get; set; }

        [Column(IsVersion = true)]
        private Binary _version;
    }

    public class NotesContext : DataContext
    {
        public Table<NoteRow> Notes;

        public NotesContext(string connection) : base(connection) { }
    }

    public class DataContextTests
    {
        [Fact]
        public void RowsAreKeptAcrossContextsAndQueried()
        {
            string connection = "Data Source=isostore:/notes-" + Guid.NewGuid().ToString("N") + ".sdf";
            using (var db = new NotesContext(connection))
            {
                Assert.False(db.DatabaseExists());
                db.CreateDatabase();
                db.Notes.InsertAllOnSubmit(new[] { new NoteRow { Text = "alpha" }, new NoteRow { Text = "beta" }, new NoteRow { Text = "gamma" } });
                db.SubmitChanges();
                db.CreateDatabaseSchemaUpdater().Execute();
            }
            using (var db = new NotesContext(connection))
            {
                Assert.Equal(new[] { 1, 2, 3 }, db.Notes.OrderBy(n => n.Id).Select(n => n.Id).ToArray());
                var beta = db.Notes.Single(n => n.Text == "beta");
                beta.Text = "BETA";
                db.Notes.DeleteOnSubmit(db.Notes.First(n => n.Text == "alpha"));
                db.SubmitChanges();
            }
            using (var db = new NotesContext(connection))
            {
                Assert.Equal(new[] { "BETA", "gamma" }, (from n in db.Notes orderby n.Id select n.Text).ToArray());
                db.DeleteDatabase();
            }
        }

        [Fact]
        public void StaleUpdateRaisesChangeConflict()
        {
            string connection = "isostore:/conflict-" + Guid.NewGuid().ToString("N") + ".sdf";
            using (var setup = new NotesContext(connection))
            {
                setup.CreateDatabase();
                setup.Notes.InsertOnSubmit(new NoteRow { Text = "one" });
                setup.SubmitChanges();
            }
            using (var first = new NotesContext(connection))
            using (var second = new NotesContext(connection))
            {
                var a = first.Notes.Single();
                var b = second.Notes.Single();
                a.Text = "from first";
                first.SubmitChanges();
                b.Text = "from second";
                Assert.Throws<ChangeConflictException>(() => second.SubmitChanges());
                Assert.Equal("from first", new NotesContext(connection).Notes.Single().Text);
                first.DeleteDatabase();
            }
        }
    }
}
