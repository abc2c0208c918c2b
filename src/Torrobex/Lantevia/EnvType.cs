/*
 * Build environments in the order Development, Staging, Production; Development is the default
 * value.
 */
using UnityEngine;

namespace Torrobex.Lantevia
{
	public enum EnvType { Development, Staging, Production }
} // end namespace
