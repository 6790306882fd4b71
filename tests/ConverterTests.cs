/*
 * Calls each value converter directly through IValueConverter.Convert, with object as the target
 * type and the invariant culture. Each test checks the result for supported inputs and the null or
 * empty result for anything else. Only the border colour test starts the app, discarding the
 * result, so that the app is set up before that converter runs.
 */
using System.Globalization;
using SyleVel.D2CPlatform.MobileApps.Core.Converters;
using SyleVel.D2CPlatform.Models.API.Rest.NPSInternalProxyService.Payments.Enums;
using SyleVel.D2CPlatform.Models.BusinessEntity.Policy;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace Tests;

public class ConverterTests
{
    /// <summary>
    /// Keeps each call short: the tests pass only the value and, where needed, the parameter, while
    /// the target type and culture stay fixed.
    /// </summary>
    private static object Convert(IValueConverter converter, object value, object parameter = null) =>
        converter.Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

    [Fact]
    public void CardProcessorIconByCardType()
    {
        var converter = new CardProcessorToFAIconConverter();
        Assert.Equal("\uF1F0", Convert(converter, CardType.Visa));
        Assert.Equal("\uF1F1", Convert(converter, CardType.MasterCard));
        Assert.Equal("\uF1F3", Convert(converter, CardType.AmericanExpress));
        Assert.Equal("\uF1F2", Convert(converter, CardType.Discover));
        // An enum value outside the four named card types and a null input both give null rather
        // than a default icon.
        Assert.Null(Convert(converter, (CardType)9));
        Assert.Null(Convert(converter, null));
    }

    [Fact]
    public void CollectionCountOnlyForCollections()
    {
        var converter = new CollectionCountConverter();
        Assert.Equal(3, Convert(converter, new List<string> { "a", "b", "c" }));
        Assert.Equal(0, Convert(converter, Array.Empty<int>()));
        // Enumerable.Range yields three items but is not a collection type, so it gets null: only
        // collections are counted.
        Assert.Null(Convert(converter, Enumerable.Range(0, 3)));
        Assert.Null(Convert(converter, null));
    }

    [Fact]
    public void ValidationBorderColourFromTheAppResources()
    {
        Phone.Start();
        var converter = new CustomEntryValidationBorderConverter();
        // The boolean picks the border colour: false gives gray and true gives red.
        Assert.Equal(Colors.Gray, Convert(converter, false));
        Assert.Equal(Colors.Red, Convert(converter, true));
    }

    [Fact]
    public void FirstValidationErrorOfAStringCollection()
    {
        var converter = new FirstValidationErrorConverter();
        Assert.Equal("First name is required.", Convert(converter, new List<string> { "First name is required.", "Too long." }));
        Assert.Null(Convert(converter, new List<string>()));
        // A non-empty list of ints still gives null, so only string lists are read.
        Assert.Null(Convert(converter, new List<int> { 1 }));
        Assert.Null(Convert(converter, null));
    }

    [Fact]
    public void ErrorMessagesContainingTheParameterIgnoringCase()
    {
        var converter = new GetErrorMessageConverter();
        var errors = new List<string> { "Email is required", "Phone is invalid", "bad email format" };
        // Matching is by substring and ignores case: "EMAIL" keeps two of the three messages, in
        // their original order.
        Assert.Equal(["Email is required", "bad email format"], (List<string>)Convert(converter, errors, "EMAIL"));
        // No match gives null rather than an empty list, and so does a missing parameter.
        Assert.Null(Convert(converter, errors, "Zip"));
        Assert.Null(Convert(converter, errors));
        Assert.Null(Convert(converter, null, "Email"));
    }

    [Fact]
    public void PolicyAddressLinesForBothAddressTypes()
    {
        var converter = new PolicyAddressConverter();
        var address = new AddressModel { Address = "200 Main St", City = "Springfield", State = "IL", ZipCode = "62701" };
        // The street and city lines are joined by one newline. SecondaryAddress is unset here, so
        // no extra line appears.
        Assert.Equal("200 Main St\nSpringfield, IL 62701", Convert(converter, address));
        address.ZipCode = " ";
        // A blank zip code drops the whole city line but keeps the newline after the street.
        Assert.Equal("200 Main St\n", Convert(converter, address));
        var home = new HomeAddress { Address = "7 Pine Rd", SecondaryAddress = "Apt 3", City = "Springfield", State = "IL", ZipCode = "62702" };
        // HomeAddress goes through the same converter, and its secondary address becomes a line of
        // its own.
        Assert.Equal("7 Pine Rd\nApt 3\nSpringfield, IL 62702", Convert(converter, home));
        // Values that are neither address type, a plain string and null included, give an empty
        // string, not null.
        Assert.Equal("", Convert(converter, "7 Pine Rd"));
        Assert.Equal("", Convert(converter, null));
    }
}
