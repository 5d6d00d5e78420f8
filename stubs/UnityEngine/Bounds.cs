// Stand-in for Unity's Bounds value type.
using System;

namespace UnityEngine
{
}
