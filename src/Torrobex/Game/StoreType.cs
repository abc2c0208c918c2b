/*
 * Store identifiers; Unknown is first, so an unset StoreType reads as Unknown.
 */
using UnityEngine;

namespace Torrobex.Game
{
	public enum StoreType {
		Unknown,
		Google,
		Amazon,
		Apple,
		Globe,
		Smart,
		Naranya,
	}
} // end namespace
