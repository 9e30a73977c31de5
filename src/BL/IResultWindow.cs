/*
 * Declares an event that an implementer raises to publish a TResult value.
 */
using System;

namespace LiveLink.BL;

public interface IResultWindow<TResult>
{
	event EventHandler<TResult> ResultReady;
}
