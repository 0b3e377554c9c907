/*
 * Plain data holders for trimming: TrimItem keeps one cut as slider positions and as seconds with
 * its file path, while TrimInfo and TrimFileItem gather cuts in an untyped ArrayList.
 */
using System.Collections;

namespace VideoTrimWpf
{
    public class TrimItem
    {
        public double m_nUIStart = 0;			// Start for slider
        public double m_nUIEnd = 0;				// End for slider
        public double m_nStartInSeconds = 0;	// In sec
        public double m_nEndInSeconds = 0;		// In sec
        public string m_sFilePath;
    };

    public class TrimInfo
    {
        public ulong m_uStart;
        public ulong m_uEnd;
        public string sFilePath;
        public ArrayList _arTrimItems = new ArrayList();
        public TrimInfo()
        {
            m_uStart = 0;
            m_uEnd = 0;
            sFilePath = "";
        }
    };
    public class TrimFileItem
    {
        public string _videopath;
        public ArrayList _arTrimItems = new ArrayList();
    }
}
