/*
 * A contract with a single Restart call that takes no arguments and returns nothing.
 */
using UnityEngine;

namespace Torrobex.Lantevia
{
	public interface IRestarter {
		void Restart();
	}
}
