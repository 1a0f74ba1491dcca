/*
 * Enumerates two lightning subdivision choices: jitter only, or jitter plus a fork.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
	public enum LightningSubdivisionOp
	{
		Jitter,
		JitterAndFork,
	}
}
