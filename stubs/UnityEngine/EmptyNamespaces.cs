// Stand-in: namespaces that the game's files import and use nothing from (Unity IAP in
// src/UICategory.cs, the Arabic shaping plug-in in src/I2/Loc/ArabicFixer.cs, the Lantevia
// plug-in in src/Torrobex/Lantevia/UILanteviaSubscribe.cs). An empty namespace exists only in the
// compilation that declares it, so src/Game.csproj compiles this file.

namespace UnityEngine.Purchasing
{
}

namespace ArabicSupport
{
}

namespace Lantevia
{
}
