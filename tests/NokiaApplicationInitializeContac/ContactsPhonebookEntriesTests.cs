using System;
using System.IO;
using System.Threading.Tasks;
using Nokia.Application.InitializeContacts;
using Xunit;

namespace Tests.NokiaApplicationInitializeContac
{
    public class ContactsPhonebookEntriesTests
    {
        private static ContactsPhonebookEntries Read(string presets, string phoneContacts)
        {
            string folder = Path.Combine(Path.GetTempPath(), "presets-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "presets.xml"), presets);
            File.WriteAllText(Path.Combine(folder, "contacts.txt"), phoneContacts);
            Environment.SetEnvironmentVariable("PHONE_PRESET_CONTACTS", Path.Combine(folder, "presets.xml"));
            Environment.SetEnvironmentVariable("PHONE_CONTACTS", Path.Combine(folder, "contacts.txt"));
            try
            {
                // The entries wait for the phone's contact searches, which answer on the caller's loop if it has one:
                // read them, as the phone does, off the UI thread.
                return Task.Run(() => new TestPhoneBook().getPhonebookEntries()).Result;
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_PRESET_CONTACTS", null);
                Environment.SetEnvironmentVariable("PHONE_CONTACTS", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ReadsThePresetContacts_AndMarksThoseThePhoneHolds()
        {
            ContactsPhonebookEntries entries = Read(
                "<contacts><entry label='Support' name='Support' fullname='Customer support' phone='+15550100' photo='logo'/>"
                + "<entry label='Voicemail' name='Voicemail' fullname='Voicemail' phone='+15550123' photo=''/>"
                + "<image id='logo'>QUJD</image></contacts>",
                "Voicemail|+15550123|\n");

            Assert.Equal(2, entries.getCount());
            Assert.False(entries.GetEntry(0).Exists);
            Assert.True(entries.GetEntry(1).Exists);
            string vcard = entries.getVcard(0);
            Assert.Contains("FN:Customer support\r\nTEL;WORK;VOICE:+15550100\r\nPHOTO;ENCODING=BASE64;TYPE=JPEG:QUJD\r\n", vcard);
        }

        [Fact]
        public void VcardsTakeTheirImagesById_AndGoWithoutOneThatIsMissing()
        {
            ContactsPhonebookEntries entries = Read(
                "<contacts><entry label='Shop' name='Shop' fullname='Shop' phone='+15550111' photo='nologo'/>"
                + "<vcard label='Full'>N:Full\nPHOTO:{img}</vcard><vcard label='NoImage'>N:Other\nPHOTO:{missing}</vcard>"
                + "<image id='img'>WFla</image></contacts>",
                "");

            Assert.DoesNotContain("PHOTO", entries.getVcard(0));
            Assert.Equal("N:Full\nPHOTO:WFla", entries.getVcard(1));
            Assert.Equal("", entries.getVcard(2));
            Assert.False(entries.GetEntry(1).Exists);
            Assert.Equal("", entries.getVcardTitle(5));
        }

        [Fact]
        public void AVcardWithoutAnImageIsGivenAsConfigured()
        {
            ContactsPhonebookEntries entries = Read(
                "<contacts><vcard label='Helpdesk'>BEGIN:VCARD\nN:Helpdesk\nTEL:+15550177\nEND:VCARD</vcard></contacts>",
                "");

            Assert.Equal("BEGIN:VCARD\nN:Helpdesk\nTEL:+15550177\nEND:VCARD", entries.getVcard(0));
        }
    }
}
