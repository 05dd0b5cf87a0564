using Microsoft.AspNetCore.Mvc;

namespace PlotLine.Controllers;

public sealed class HomeController : Controller
{
    /// <summary>
    /// Where the exception handler sends errors outside Development.
    /// </summary>
    public IActionResult Error() => View();
}
