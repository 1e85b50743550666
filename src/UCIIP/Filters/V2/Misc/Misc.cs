namespace UCIIP.Filters.V2.Misc
{
}
