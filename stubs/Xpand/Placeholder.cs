namespace Xpand { }
