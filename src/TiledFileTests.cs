/*
 * Checks that every victim ID placed in the shipped test level map belongs to a special victim in
 * the game config. The test reads data/level.tmx beside the test assembly and deserializes it into
 * a Map with XmlSerializer. It then finds the first tile ID of the actors tileset and walks the
 * objects in the actors object group. An object whose tile ID, offset by that first ID, maps to
 * Victim1 contributes the value of its victim-ID property. The test fails when the map yields no
 * IDs or when any ID is missing from the special victims.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Config;
using NUnit.Framework;
using UnityEngine;
using Xml2CSharpMap;
using Assert = NUnit.Framework.Assert;

public class TiledFileTests
{
    [Test]
    [Order(12000)]
    public void Tiled_VictimIDsExistInGame()
    {
        // The config the program runs with names each level's map without its text; the map shipped as test data
        // stands for a level's map.
        GameConfig gameConfig = new MockGameConfigCreator().CreateGameConfig(1);
        var map = new TextAsset(File.ReadAllText(Path.Combine(TestContext.CurrentContext.TestDirectory, "data", "level.tmx")));
        // Episodes whose SpecialVictims is null are filtered out before flattening, since
        // SelectMany over a null list would throw.
        var specialVictimIds = gameConfig.Series.SelectMany(s => s.Episodes)
            .Where(e => e.SpecialVictims != null)
            .SelectMany(e => e.SpecialVictims)
            .Select(v => v.InternalID)
            .ToList();
        var victimIds = GetVictimIdsFromXmlFile(map).ToList();
        // Without this check, a map that yields no victim IDs would pass the loop below without
        // testing anything.
        Assert.That(victimIds, Is.Not.Empty);
        foreach (var id in victimIds)
        {
            Assert.That(specialVictimIds.Contains(id), "victim ID in the map is not a special victim in the game: " + id);
        }
    }

    private IEnumerable<string> GetVictimIdsFromXmlFile(TextAsset xmlFile)
    {
        List<string> victimIds = new List<string>();
        Map map = DeserializeMapFileAsset(xmlFile);
        // Stays -1 if no tileset source is named actors, which shifts every derived actor type up
        // by one.
        int actorsFirstGid = -1;
        foreach (var ts in map.Tileset)
        {
            // Reduces the source path to a lowercase file name without its extension, so
            // "tilesets/Actors.tsx" becomes "actors".
            string srcName = ts.Source.Split('/').Last().Split('.')[0].ToLower();
            if (srcName == "actors")
            {
                actorsFirstGid = int.Parse(ts.Firstgid);
                break;
            }
        }

        // SingleOrDefault throws if more than one object group is named "actors".
        List<Xml2CSharpMap.Object> objects = map.Objectgroup.SingleOrDefault(og => og.Name == "actors").Object;

        foreach(var o in objects)
        {
            // The actor type is the object's tile ID minus the tileset's first ID; for example,
            // tile ID 37 with first ID 33 gives enum value 4. Enum.ToObject also accepts values
            // the enum does not define.
            ActorType actorType = (ActorType)Enum.ToObject(typeof(ActorType), int.Parse(o.Gid) - actorsFirstGid);
            if (actorType == ActorType.Victim1)
            {
                // Matches property names by a case-insensitive prefix, so "VictimID" and
                // "victimId2" both match. SingleOrDefault throws if more than one property
                // matches.
                var victimIdProperty = o.Properties.Property.SingleOrDefault(p => p.Name.ToLower().StartsWith("victimid"));
                if (victimIdProperty != null)
                {
                    victimIds.Add(victimIdProperty.Value);
                }
            }
        }

        return victimIds;
    }
    
    private Map DeserializeMapFileAsset(TextAsset levelTextAsset)
    {
        if(levelTextAsset == null)
        {
            throw new Exception("XML map file is null");
        }

        var xmlSerializer = new XmlSerializer(typeof(Map));
        using (var reader = new StringReader(levelTextAsset.text))
        {
            // The "as" cast yields null instead of throwing if the deserialized object is not a
            // Map.
            return xmlSerializer.Deserialize(reader) as Map;
        }
    }
}
