namespace Welvinex.Web.Api.Models.InputModel
{
    // The web API input models namespace, imported by the Manager's service client.
}
