using UnityEngine;

// Le démarrage : la liste des scènes du build (index, nom, constructeur), puis la scène 0.
public static class Program
{
    public static void RegisterScenes()
    {
        Engine.RegisterScene(0, "Gogyo_Menu", Menu.Build);
        Engine.RegisterScene(1, "Gogyo_Plateau", Plateau.Build);
        Engine.RegisterScene(2, "Gogyo_Multi_Menu", Lobby.Build);
        Engine.RegisterScene(3, "Gogyo_Multi_Plateau", MultiPlateau.Build);
    }

    public static void Main(string[] args)
    {
        RegisterScenes();
        Driver.Run();
    }
}
