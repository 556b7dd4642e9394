/*
 * Every attribute value, ENABLED included, is passed as a string, and both query rules compare
 * against string arrays. The last two prints read the same two attributes twice: once through the
 * shield and once from resources[0] itself.
 */
using System;
using com.obrotro.wing.core;

// Makes a few resources, keeps those that pass a query of two rules, and shows that a change
// made through a ResourceShield leaves the original resource as it was.
Resource NewResource(string id, string name, string path, string enabled)
{
    var resource = new ResourceImpl();
    resource.setAttribute(AttributeName.ID, id);
    resource.setAttribute(AttributeName.DISPLAY_NAME, name);
    resource.setAttribute(AttributeName.DISPLAY_PATH, path);
    resource.setAttribute(AttributeName.ENABLED, enabled);
    return resource;
}

// Of these four, only Calculator and Notes have a DISPLAY_PATH starting with Office and ENABLED
// set to "true". Mail is disabled, and Solitaire sits under Games.
Resource[] resources =
{
    NewResource("1", "Calculator", "Office/Tools", "true"),
    NewResource("2", "Mail", "Office/Mail", "false"),
    NewResource("3", "Notes", "Office/Tools", "true"),
    NewResource("4", "Solitaire", "Games", "true"),
};

var query = new Query();
query.addRule(new QueryRule(AttributeName.DISPLAY_PATH, QueryOperator.HAS_VALUE_STARTING, new[] { "Office" }));
query.addRule(new QueryRule(AttributeName.ENABLED, QueryOperator.HAS_VALUE, new[] { "true" }));
Console.WriteLine("Query: " + query);
foreach (Resource resource in query.filter(resources))
    Console.WriteLine("  passes: " + resource.getAttributeString(AttributeName.DISPLAY_NAME));

var shield = new ResourceShield(resources[0]);
shield.setAttribute(AttributeName.DISPLAY_NAME, "Renamed");
shield.appendAttributeValue(AttributeName.DISPLAY_PATH, "Desktop");
Console.WriteLine("Through the shield: " + shield.getAttributeString(AttributeName.DISPLAY_NAME) + ", " + string.Join(" | ", shield.getAttributeStringValues(AttributeName.DISPLAY_PATH)));
// Reads resources[0] directly rather than through shield, so this line can be compared with the
// one above.
Console.WriteLine("Original resource:  " + resources[0].getAttributeString(AttributeName.DISPLAY_NAME) + ", " + string.Join(" | ", resources[0].getAttributeStringValues(AttributeName.DISPLAY_PATH)));
