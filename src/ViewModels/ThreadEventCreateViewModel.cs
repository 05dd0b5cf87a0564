/*
 * Form data for adding a thread event to a scene: an optional plot line and existing thread id
 * beside a new-thread title and type, plus the event's type, title and description.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class ThreadEventCreateViewModel
{
    public int SceneID { get; set; }

    public int? PlotLineID { get; set; }

    public int? PlotThreadID { get; set; }

    public string? NewThreadTitle { get; set; }

    public int? NewThreadTypeID { get; set; }

    public int EventTypeID { get; set; }

    public string EventTitle { get; set; } = string.Empty;

    public string? EventDescription { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}
