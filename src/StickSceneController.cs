// The stick skins: each is a model at Resources "3rd/Stick/HamstoNN", NN from 00 to stickTotal.
public class StickSceneController
{
	public static int stickTotal = 10;
}
