// Stand-in for the maker's basic-operation grader (MsLevel1), which is not part of this repo:
// it builds an OperNetQuest from the scoring xml. See OperNetQuest.cs for the rules it marks.
using System.Xml;
using System.Xml.Linq;
using TALVEVEX.NCRE12Scoring.Ncre12Quest;

namespace SYNETOR.QB.FileOperationItem.Mark.BasicOperAndNet.Ext.XmlParseOfOperNet
{
    public class OperNetParseQuestScoreXml
    {
        public Quest ParseXml(XmlDocument xmlDoc, int ignoreErrors)
        {
            return new OperNetQuest(XElement.Load(new XmlNodeReader(xmlDoc)));
        }
    }
}
