/*
 * Checks that PeriodicalTaskRunner calls its action again on Reschedule and lets StartAsync finish
 * on Terminate.
 */
using FenriVo.SmartClient.Shared.Infrastructure.System;
using NLog;
using Xunit;
using Continuation = FenriVo.SmartClient.Shared.Infrastructure.System.PeriodicalTaskRunner.Continuation;

namespace FenriVo.SmartClient.Tests.Shared;

// The loop under registration and emergency mode: Reschedule runs again, Terminate ends it.
public sealed class PeriodicalTaskRunnerTests
{
  [Fact]
  public async Task Runner_RunsAgainUntilTheActionTerminates()
  {
    var runs = 0;
    // With a zero interval, runs 1 and 2 answer Reschedule and run 3 answers Terminate, giving
    // exactly three calls.
    var runner = new PeriodicalTaskRunner(TimeSpan.Zero,
      _ => Task.FromResult(++runs < 3 ? Continuation.Reschedule : Continuation.Terminate), LogManager.CreateNullLogger());

    // The timeout fails the test instead of hanging if the loop never ends.
    await runner.StartAsync(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(10));

    Assert.Equal(3, runs);
  }
}
