/*
 * Carries the chosen print job operation as a string; the enum constructor stores the member name
 * from ToString, so the reply holds text rather than a number.
 */
using JetBrains.Annotations;

namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed class CupsJobOperation
    {
        [UsedImplicitly]
        public CupsJobOperation()
        {
        }

        public CupsJobOperation(PrintJobOperation operation)
        {
            Operation = operation.ToString();
        }

        public CupsJobOperation(string operation)
        {
            Operation = operation;
        }

        public string Operation { get; set; }
    }
}
