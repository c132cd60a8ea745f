// Stand-in for DOTween (outside code): GrowUpTree and YankeeBuilding import the namespace and call nothing of it.
namespace DG.Tweening { }
