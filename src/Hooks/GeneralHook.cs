/*
 * Byte-sized socket type codes, with MesaDeGremio the only one defined.
 */
namespace Hooks
{
	public static class GeneralHook
	{
		public enum SockTypes : byte
		{
			MesaDeGremio = 131
		}
	}
}
