using GooglePlayGames.BasicApi;
