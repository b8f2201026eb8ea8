/*
 * Response kinds: Undefined is the zero default, JobOperation is 1.
 */
namespace FenriVo.SmartClient.Logic.Implementation
{
	internal enum CupsResponseType : int
	{
		Undefined     = default,
		JobOperation  = 1,
    }
}
