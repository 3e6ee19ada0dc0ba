/*
 * Checks that the install id is made once and saved where a later run can read it back. A second
 * application domain, starting with fresh statics, must get the same id, and the id must appear in
 * the preferences file.
 */
using System;
using System.IO;
using Daldevel.Utils;
using Xunit;

namespace Tests.Utils
{
    public class ApplicationUtilsTests
    {
        [Fact]
        public void InstallIdIsMadeOnceAndReadAgainByALaterProcess()
        {
            Guid id = ApplicationUtils.ApplicationInstallUniqueID;

            // A new application domain starts with empty statics, as a later process would.
            AppDomain later = AppDomain.CreateDomain("later", null, AppDomain.CurrentDomain.SetupInformation);
            // The id comes back through the domain's data slot, because statics are not shared
            // between domains.
            later.DoCallBack(ReadInstallId);
            string idInLater = (string)later.GetData("id");
            AppDomain.Unload(later);

            Assert.NotEqual(Guid.Empty, id);
            Assert.Equal(id.ToString(), idInLater);
            string plist = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Preferences", "Daldevel.plist");
            Assert.Contains(id.ToString(), File.ReadAllText(plist));
        }

        private static void ReadInstallId()
        {
            AppDomain.CurrentDomain.SetData("id", ApplicationUtils.ApplicationInstallUniqueID.ToString());
        }
    }
}
