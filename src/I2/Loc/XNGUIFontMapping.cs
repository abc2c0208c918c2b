using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

namespace I2.Loc
{
}
