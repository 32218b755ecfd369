// Stand-ins for two namespaces of the cloud client's vendor that src/ names in a using and takes
// nothing from (ItemAssignEntry.cs, PanelMissionDescription.cs).
namespace Boxit.Resource {}
namespace Boxitsoft.INIXmlParser {}
