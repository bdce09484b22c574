namespace Fasterflect { }
