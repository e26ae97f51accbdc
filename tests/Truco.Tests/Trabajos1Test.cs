using System.IO;
using Xunit;

public class InicioTest : Base
{
	[Fact]
	public void ArrancaYEntraEnElPanelPrincipal()
	{
		Entrar();
		Assert.True(File.Exists(Path.Combine(carpeta, "TrucoNatEliteGuardado.sav")));
		Assert.Equal("1000", Texto("tChapas"));
		EsperarVer("Players online: <color=green>1</color>");
	}
}
