/*
 * Checks clsError, built from a culture name and a base folder holding MTOLanguage. In the test
 * output folder an unknown language is expected to set m_bErrorAlt and fall back to the English
 * texts; a copied test file shows how Model and Factory pick the text returned for a code.
 */
using System;
using System.IO;
using DorroNix;
using Xunit;

namespace Tests
{
    // Job 4: clsError loads the error texts from MTOLanguage\MTO_Error <language>.xml.
    public class ErrorTests
    {
        [Fact]
        public void ShippedEnglishTextsAreFoundAndAnUnknownLanguageFallsBackToThem()
        {
            clsError err = new clsError("xx-XX", AppDomain.CurrentDomain.BaseDirectory);
            Assert.True(err.m_bErrorAlt);
            // Texts come back as the text followed by the code in brackets.
            Assert.Equal("ERR_ETHERNET_NO_LINK (101)", err.strGet_error(eError.ERR_ETHERNET_NO_LINK));
            Assert.True(err.bEthernet_err(eError.ERR_ETHERNET_NO_LINK));
        }

        [Fact]
        public void UserTextComesFromTheMessageCategoryAndFactoryTextFromTheEntry()
        {
            string strDir = Path.Combine(Path.GetTempPath(), "err" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(strDir, "MTOLanguage"));
            File.Copy(DataFile.strPath("014_DorroNix", "MTO_Error yy-YY.xml"),
                      Path.Combine(strDir, "MTOLanguage", "MTO_Error yy-YY.xml"));
            try
            {
                clsError err = new clsError("yy-YY", strDir);
                Assert.Equal("Check the MTO cable (101)", err.strGet_error(eError.ERR_ETHERNET_NO_LINK));
                // Setting Model to MWA turns "MTO" into "MWA" in the user text; Factory then
                // switches to the entry's factory text.
                err.Model = eMTOModel.MODEL_MWA;
                Assert.Equal("Check the MWA cable (101)", err.strGet_error(eError.ERR_ETHERNET_NO_LINK));
                err.Factory = true;
                Assert.Equal("No link to the MWA (101)", err.strGet_error(eError.ERR_ETHERNET_NO_LINK));
                // This code is expected to come back as its number alone.
                Assert.Equal("102", err.strGet_error(eError.ERR_ETHERNET_ABORTED));
            }
            finally
            {
                // The temp folder is removed in finally so a failed assertion leaves nothing
                // behind.
                Directory.Delete(strDir, true);
            }
        }
    }
}
