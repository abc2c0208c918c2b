/*
 * A delegate type for callbacks that take no arguments and return nothing.
 */
using UnityEngine;

namespace Torrobex.Game
{
	public delegate void VoidDelegate();	
}
