/*
 * Declares its own one-method IDisposable, a type separate from System.IDisposable.
 */
using System;

namespace Delaunay.Utils
{
	public interface IDisposable
	{
		void Dispose();
	}
}
