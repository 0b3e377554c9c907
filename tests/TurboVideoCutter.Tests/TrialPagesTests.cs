/*
 * Opens htmldll.dll from the test output folder and checks the HTML pages it carries as Windows
 * resources. ReadHtmlResources walks the PE resource tree by hand through three levels (type,
 * name, language). It uses ReadDirectory to read the entries at each level and returns a map from
 * resource name to page text. The test then asserts exactly which four pages exist and which links
 * each one holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.PortableExecutable;
using System.Text;
using Xunit;

namespace TurboVideoCutter.Tests
{
    // SignInWin opens the trial pages as res://<folder>\htmldll.dll/<page>: the build must put
    // each page into htmldll.dll as an RT_HTML resource named after the page, and the pages must
    // link to what SignInWin.BrowserNavigates acts on.
    public class TrialPagesTests
    {
        /// <summary>
        /// Resource type id that marks HTML resources in the top-level directory.
        /// </summary>
        private const int RT_HTML = 23;

        [Fact]
        public void HtmlDllHoldsEveryTrialPageThatSignInWinOpens()
        {
            Dictionary<string, string> pages = ReadHtmlResources(Path.Combine(AppContext.BaseDirectory, "htmldll.dll"));

            // Sorting the keys makes the check independent of the order of the entries in the
            // file.
            Assert.Equal(new[] { "1DAYS.HTML", "2DAYS.HTML", "3DAYS.HTML", "EXPIRED.HTML" }, new SortedSet<string>(pages.Keys));
            foreach (string sName in new[] { "1DAYS.HTML", "2DAYS.HTML", "3DAYS.HTML" })
            {
                Assert.Contains("href=\"continue.html\"", pages[sName]);
                Assert.Contains("href=\"exit.html\"", pages[sName]);
            }
            Assert.Contains("href=\"exit.html\"", pages["EXPIRED.HTML"]);
            // The expired page may only offer exit, never continue.
            Assert.DoesNotContain("continue.html", pages["EXPIRED.HTML"]);
        }

        // The RT_HTML resources of a PE file: name -> text.
        private static Dictionary<string, string> ReadHtmlResources(string sPath)
        {
            Dictionary<string, string> pages = new Dictionary<string, string>();
            using (PEReader reader = new PEReader(File.OpenRead(sPath)))
            {
                DirectoryEntry table = reader.PEHeaders.PEHeader.ResourceTableDirectory;
                // Offsets inside the resource tree are relative to the start of this table, so
                // rsrc is indexed from zero.
                byte[] rsrc = reader.GetSectionData(table.RelativeVirtualAddress).GetContent(0, table.Size).ToArray();
                foreach (KeyValuePair<int, int> type in ReadDirectory(rsrc, 0))
                {
                    if (type.Key != RT_HTML)
                    {
                        continue;
                    }
                    // A set high bit marks an entry that points to a subdirectory; masking it
                    // leaves the offset.
                    foreach (KeyValuePair<int, int> name in ReadDirectory(rsrc, type.Value & 0x7FFFFFFF))
                    {
                        int nNameOffset = name.Key & 0x7FFFFFFF;
                        // Names are a UTF-16 character count followed by the characters, so a
                        // count of 10 means 20 bytes from nNameOffset + 2.
                        string sName = Encoding.Unicode.GetString(rsrc, nNameOffset + 2, BitConverter.ToUInt16(rsrc, nNameOffset) * 2);
                        foreach (KeyValuePair<int, int> language in ReadDirectory(rsrc, name.Value & 0x7FFFFFFF))
                        {
                            // language.Value points to a data entry holding the data's RVA and
                            // then its size.
                            int nDataRva = BitConverter.ToInt32(rsrc, language.Value);
                            int nSize = BitConverter.ToInt32(rsrc, language.Value + 4);
                            // The RVA is image-relative, not table-relative, so the bytes are
                            // fetched through the reader again.
                            byte[] data = reader.GetSectionData(nDataRva).GetContent(0, nSize).ToArray();
                            // If a page has several languages, the last one read wins.
                            pages[sName] = Encoding.UTF8.GetString(data);
                        }
                    }
                }
            }
            return pages;
        }

        // The entries of an IMAGE_RESOURCE_DIRECTORY: (name or id, offset of the entry's data).
        private static List<KeyValuePair<int, int>> ReadDirectory(byte[] rsrc, int nOffset)
        {
            List<KeyValuePair<int, int>> entries = new List<KeyValuePair<int, int>>();
            // The 16-byte header holds the named-entry count at 12 and the id-entry count at 14,
            // and the 8-byte entries follow it: entry 2 starts at nOffset + 32.
            int nCount = BitConverter.ToUInt16(rsrc, nOffset + 12) + BitConverter.ToUInt16(rsrc, nOffset + 14);
            for (int i = 0; i < nCount; i++)
            {
                int nEntry = nOffset + 16 + i * 8;
                entries.Add(new KeyValuePair<int, int>(BitConverter.ToInt32(rsrc, nEntry), BitConverter.ToInt32(rsrc, nEntry + 4)));
            }
            return entries;
        }
    }
}
