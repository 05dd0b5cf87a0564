using Microsoft.AspNetCore.Mvc;

namespace PlotLine.Controllers;

public sealed class HomeController : Controller
{
    /// <summary>
    /// Where the exception handler sends errors outside Development.
    /// </summary>
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error() => View();
}
