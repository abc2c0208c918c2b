using UnityEngine;

namespace I2.Loc
{
}
