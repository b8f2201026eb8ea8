/*
 * An INameService that can be constructed but answers no query: reading any of its four properties
 * throws NotSupportedException.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Shell
{
    using Abstraction;
    using System;

    public class ShellNameService : INameService
    {
        public ShellNameService()
        {
        }

        public string UserName => throw new NotSupportedException();

        public string HostName => throw new NotSupportedException();

        public string DomainName => throw new NotSupportedException();

        public string FQDN => throw new NotSupportedException();
    }
}
