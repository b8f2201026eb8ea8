/*
 * Two int-backed permission choices with implicit values: ReadAllWriteOwner is 0, ReadWriteOwner
 * is 1.
 */
namespace FenriVo.SmartClientMac.Data.Configuration.Implementation
{
	internal enum FilePermission : int
	{
		ReadAllWriteOwner,
		ReadWriteOwner
	}
}
