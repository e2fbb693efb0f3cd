/*
 * Enums for fields of the fund details response, each read through the project's EnumConverter.
 * AssetTopCategory and SubAssetCategory give the converter a member name as an argument, while the
 * other enums give none.
 */
using Shared.Source.Api.Support;
using Newtonsoft.Json;

namespace Shared.Source.GraphQL.ResponseModels.FundDetailsResponse
{
  /// <summary>
  /// Newtonsoft hands "Other" to the EnumConverter constructor; the explicit numbers fix each
  /// member's underlying value.
  /// </summary>
  [JsonConverter(typeof(EnumConverter), "Other")]
  public enum AssetTopCategory
  {
    Balanced = 0,
    Bond = 1,
    Capitalpreservation = 2,
    Other = 3,
    Stock = 4
  }

  /// <summary>
  /// Here the converter is built with "Unclassified"; the explicit values run from 0 in
  /// alphabetical order.
  /// </summary>
  [JsonConverter(typeof(EnumConverter), "Unclassified")]
  public enum SubAssetCategory
  {
    Annuity = 0,
    Brokerageaccount = 1,
    Companystock = 2,
    Globalstock = 3,
    Highyieldbond = 4,
    Inflationprotectedbond = 5,
    Insurance = 6,
    Internationalbond = 7,
    Internationalstock = 8,
    Moneymarket = 9,
    Nontraditionalequity = 10,
    Other = 11,
    Regionalstock = 12,
    Sectorstock = 13,
    Stablevalue = 14,
    Targetdate = 15,
    Targetrisk = 16,
    Unclassified = 17,
    Usbond = 18,
    Usstock = 19
  }

  /// <summary>
  /// No argument is given, so EnumConverter is built with its parameterless constructor.
  /// </summary>
  [JsonConverter(typeof(EnumConverter))]
  public enum FundType
  {
    Companystock,
    Core,
    Default,
    Model,
    Pendingfund,
    Selfdirectedbrokerage,
    Selfdirectedbrokeragecash,
    Selfdirectedbrokerageinvestment,
    Selfdirectedbrokeragepending,
    Subfund
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum MorningstarRating
  {
    Fivestar,
    Fourstar,
    Norating,
    Onestar,
    Threestar,
    Twostar,
    Unknown
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum FundPerformanceClass
  {
    Moneymarket,
    Stableprice,
    Standard
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum PerformanceTimeFrame
  {
    Month,
    Quarter
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum PerformanceType
  {
    Companystock,
    Market,
    Nav
  }

  [JsonConverter(typeof(EnumConverter))]
  public enum ModelRebalanceFrequency
  {
    Annually,
    Monthly,
    Quarterly
  }
}
