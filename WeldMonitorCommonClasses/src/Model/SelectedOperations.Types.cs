namespace OperationsCommon
{
    // The selections SelectedOperations.Selections.cs holds (it imports this namespace). Nothing reads a
    // member of them, so they carry none.
    public class ComputeOperation { }
    public class Interface { }
    public class Mappingv1 { }
    public class Format { }
    public class Collection { }
}
