namespace CodeParsing
{
}
