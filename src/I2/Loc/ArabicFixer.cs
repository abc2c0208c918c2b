using UnityEngine;
using ArabicSupport;

namespace I2.Loc
{
}
