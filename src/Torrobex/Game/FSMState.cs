/*
 * FSMStateEventDg is a delegate type for event callbacks that take no arguments and return
 * nothing.
 */
using UnityEngine;

namespace Torrobex.Game
{
	public delegate void FSMStateEventDg();
}
