/*
 * Log levels numbered 0 to 3, from Error up to the most detailed, Verbose.
 */
using UnityEngine;

namespace Torrobex.Lantevia
{
	public enum LogLevel { Error = 0, Warning = 1, Info = 2, Verbose = 3 }
} // end namespace
