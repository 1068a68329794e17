/*
 * The list of levels, read from the XML text of the levels file that LevelSelector holds as a
 * TextAsset. The file is read with XmlSerializer, the way UserProgress reads a save file.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// All levels, in the order the level selector shows them.
/// </summary>
[XmlRoot("LevelCollection")]
public class LevelCollection
{
    #region Fields

    [XmlArray("Levels"), XmlArrayItem("Level")]
    public List<Level> Levels = new List<Level>();
    #endregion

    #region Methods

    /// <summary>
    /// Reads the levels from the text of a levels file.
    /// </summary>
    public static LevelCollection Load(string xmlText)
    {
        var serializer = new XmlSerializer(typeof(LevelCollection));
        using (var reader = new StringReader(xmlText))
        {
            return serializer.Deserialize(reader) as LevelCollection;
        }
    }
    #endregion
}
