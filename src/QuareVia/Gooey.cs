namespace QuareVia.Gooey
{
}
