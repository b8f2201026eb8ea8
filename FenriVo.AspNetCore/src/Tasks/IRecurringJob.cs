/*
 * Declares an internal job contract whose run receives a service provider.
 */
using System;
using System.Threading.Tasks;

namespace FenriVo.AspNetCore.Tasks
{
    interface IRecurringJob
    {
        Task RunAsync(IServiceProvider serviceProvider);
    }
}
