/*
 * Checks that GetErrorContent returns each listed ErrorCode, the codes the driver passes, as its
 * own int value together with a non-null text.
 */
using IxraDex.DeviceDriver;
using Xunit;

public class ErrorHandlerTests
{
    [Theory]
    [InlineData(ErrorCode.NoError)]
    [InlineData(ErrorCode.Offline)]
    [InlineData(ErrorCode.GroupReadOverLength)]
    [InlineData(ErrorCode.BuffToDicErr)]
    [InlineData(ErrorCode.TagNotCaChe)]
    [InlineData(ErrorCode.Undefined)]
    [InlineData(ErrorCode.SysRetuen)]
    public void Gives_text_for_the_codes_the_driver_passes(ErrorCode code)
    {
        ErrorHandler.GetErrorContent(code, out int errCode, out string errText);

        Assert.Equal((int)code, errCode);
        Assert.NotNull(errText);
    }
}
