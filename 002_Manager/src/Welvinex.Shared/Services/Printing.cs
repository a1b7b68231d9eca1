namespace Welvinex.Shared.Services.Printing
{
}
