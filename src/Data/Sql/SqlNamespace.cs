// DynamicsRepository and ExportRepository import this namespace; nothing else is declared in it yet.
namespace PlotLine.Data.Sql
{
}
