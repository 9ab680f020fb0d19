/*
 * Tests the licence and error-report services without any network. One test checks that the shared
 * FeatureSet starts without premium and that activation is refused with a message. The other sends
 * an ErrorReport and reads the single file it leaves in the errors folder beside the program.
 */
using System;
using System.IO;
using System.Linq;
using VALMEBEX.Client.Helpers;
using VALMEBEX.Client.Properties;
using VALMEBEX.Client.Registration;
using VALMEBEX.Client.Services;
using Xunit;

namespace VALMEBEX.Client.Tests
{
    public class SupportTests
    {
        public SupportTests()
        {
            // Forces Sandbox's static constructor before AppService can read a user folder or its
            // settings.
            Sandbox.Prepare();
        }

        [Fact]
        public void FeatureSet_StartsWithoutPremiumAndActivationIsRefused()
        {
            var featureSet = AppService.FeatureSet;
            Assert.False(featureSet.IsPremium);
            Assert.True(featureSet.ShowUpsell);
            Assert.Equal(Resources.App_Title, featureSet.ApplicationTitle);

            var result = featureSet.ActivateKey("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", "user@example.org");

            Assert.False(result.Success);
            Assert.False(string.IsNullOrEmpty(result.Message));
            // A new FeatureSet is still not premium, so the refused activation left no premium
            // state behind.
            Assert.False(new FeatureSet().IsPremium);
            // A null key must be rejected with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => featureSet.ActivateKey(null, "user@example.org"));
        }

        [Fact]
        public void ErrorReport_Send_LeavesAReportWithTheCommentAndTheError()
        {
            var errors = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SupportService", "errors");
            // Cleared first, so the Single below finds exactly the report that this test sent.
            if (Directory.Exists(errors)) Directory.Delete(errors, true);

            new ErrorReport(new InvalidOperationException("The scan stopped."), "It happened on the second scan.").Send();

            var report = File.ReadAllText(Directory.GetFiles(errors).Single());
            // The report must carry the user's comment, the exception's type and message, and the
            // application's name.
            Assert.Contains("Comment: It happened on the second scan.", report);
            Assert.Contains("System.InvalidOperationException: The scan stopped.", report);
            Assert.Contains("Application: scanner", report);
        }
    }
}
