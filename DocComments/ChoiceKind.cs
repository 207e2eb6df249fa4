/*
 * Names two choices, First and Second, with fixed values 0 and 1.
 */
namespace DocComments {
    internal enum ChoiceKind {
        
        First = 0,
        
        Second = 1,
    }
}
