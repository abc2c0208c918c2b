/*
 * A contract for game data that is read out as a JSON string and set from one.
 */
using UnityEngine;

namespace Torrobex.Lantevia
{
	public interface IGameData {
		string GetJSON();
		void SetJSON(string json);
	}

} // end namespace
